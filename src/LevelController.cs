/*
 * Runs one level as a singleton: it counts destructible obstacles, pools the pieces they turn
 * into, and tracks score and attempts, win, loss, continue and scene changes. Obstacles call
 * AddItemType and AddObstacles from their Start. Start waits 0.1 s, builds one pooled instance for
 * each registered obstacle and fixes the target count. GetItem hands out pieces as obstacles
 * break, and AddObstacles calls Win when the live count reaches zero. Other scripts read Instance
 * and playing every frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;
using Random = UnityEngine.Random;

public class LevelController : MonoBehaviour
{
	int maxAttemps = 3;
	/// <summary>
	/// Each Lose takes one attempt, and the continue panel opens at zero.
	/// </summary>
	int currentAttemps = 3;
	
    /// <summary>
    /// Each value pairs with the prefab, count and pool fields of the same name below.
    /// </summary>
    public enum items { coche1, coche2, coche3, coche4, taxi }

    public static LevelController Instance;
    
    /// <summary>
    /// Live count of obstacles: registrations raise it and breaks lower it; objectsToDestroy is
    /// fixed from it in Start and is the counter's denominator.
    /// </summary>
    int levelObstacles;
    int objectsToDestroy;
    int objectsDestroyed;

	public int Level; 

    public CameraController camera;
    public GameObject[] MonsterTrucks;

    float score;
    public Text scoreText;
	public Text counterText;

	public Image destroyImg;
	public Image completeImg;
	public Image FadeImage;
    float timebarWidth = 465;

    /// <summary>
    /// Each prefab has a float count of registered obstacles and a list that pools its inactive
    /// instances.
    /// </summary>
    public GameObject coche1; float coche1qty; List<GameObject> coche1RotList;
    public GameObject coche2; float coche2qty; List<GameObject> coche2RotList;
    public GameObject coche3; float coche3qty; List<GameObject> coche3RotList;
    public GameObject coche4; float coche4qty; List<GameObject> coche4RotList;
    public GameObject taxi; float taxiqty; List<GameObject> taxiRotList;

    public bool playing;
	
	public GameObject continuePanel;

    void Awake()
    {
    	// Set in Awake so that obstacles' Start calls can find it.
    	Instance = this;
        SetMaterial();

		playing = true;
	}

	IEnumerator Start()
	{
		yield return new WaitForSeconds(.1f);//We only need to avoid execution order issues

		SpawnItems();
		// With twelve registered obstacles the counter starts at 0/12.
		objectsToDestroy = levelObstacles;

		counterText.text = objectsDestroyed + "/" + objectsToDestroy;

		FadeImage.DOFade(0, 1f);
		destroyImg.DOFade(0, 3f);
	}

	void Update()
	{
		if(Input.GetKeyDown(KeyCode.Escape))
			GoBack();

		if(!playing)
			return;
	}

	public void Lose()
	{
		currentAttemps--;

		// With 3 attempts, the third loss stops the motor and turning sounds, opens the continue
		// panel and halts play.
		if (currentAttemps <= 0)
		{
			SoundsManager.Instance.StopMotor();
			SoundsManager.Instance.StopMarcha();
			continuePanel.SetActive(true);
			playing = false;
		}
	}

	public void ShowVideo()
	{
		AdsManager.Instance.ShowRewardBasedVideo(AdsManager.rewardType.skip, false);
	}

	public void Continue()
	{
		// Attempts are not refilled here, so every later loss drops the count below zero and
		// reopens the panel.
		continuePanel.SetActive(false);
		playing = true;
		
		SoundsManager.Instance.PlaySound(SoundsManager.sounds.arranque, 0.75f);
		DOVirtual.DelayedCall(2.1f, () => SoundsManager.Instance.PlaySound(SoundsManager.sounds.motor));
	}
	
	
	public void Finish()
	{
		AdController.NoTimes++;

		// Once the shared NoTimes counter reaches 3, an interstitial is shown, AdMob or Facebook
		// as AdController chooses, and the counter resets.
		if (AdController.NoTimes >= 3)
		{
			if (AdController.AdmobFirstInsterstitial)
			{
				AdsManager.Instance.ShowInterstitial();
			}
			else
			{
				AdsManager.Instance.ShowInterstitialFacebook();
			}

			AdController.NoTimes = 0;
		}
		
		// Loads the scene for the current level, which restarts it.
		SceneManager.LoadScene("Level" + Level);
	}

	public void GoBack()
	{
		GameStatus.fromBack = true;
		SoundsManager.Instance.StopMotor();
		SoundsManager.Instance.StopMarcha();
		SceneManager.LoadScene("SplashScene");
	}

	public void AddScore(float addScore)
	{
		score += addScore;
		scoreText.text = score.ToString();
	}

    public void SetMaterial()
    {
        // The index stored by PlayerPrefsData picks which truck is shown and which one the camera
        // follows.
        MonsterTrucks[PlayerPrefsData.GetBalloon()].SetActive(true);
		camera.target = MonsterTrucks[PlayerPrefsData.GetBalloon()].transform;
    }

    public void NextLevel()
	{
		// Level 1 loads Level2, while Level 2 and above return to SplashScene.
		if(Level < 2)
			SceneManager.LoadScene("Level" + (Level + 1));
		else
			SceneManager.LoadScene("SplashScene");
    }

    public void Return()
    {
		SceneManager.LoadScene("SplashScene");
	}

    public void AddItemType(items type)
    {
        switch (type)
        {
            case items.coche1:
                coche1qty += 1;
                break;
            case items.coche2:
                coche2qty += 1;
                break;
            case items.coche3:
                coche3qty += 1;
                break;
            case items.coche4:
                coche4qty += 1;
                break;
            case items.taxi:
                taxiqty += 1;
                break;
        }
    }

    public void AddObstacles(int obs)
	{
		levelObstacles += obs;
		// Registrations pass 1; only -1 counts as a break on the counter, and Win fires when three
		// registered obstacles have all been broken.
		if (obs == -1)
		{
			objectsDestroyed++;
			counterText.text = objectsDestroyed + "/" + objectsToDestroy;
		}
		
		if(levelObstacles == 0)
			Win();
	}

	public void Win()
	{
		SoundsManager.Instance.StopMotor();
		SoundsManager.Instance.StopMarcha();
		// Records this level's challenge as 1 in SaveItems.
		SaveItems.SetChallenge(Level, 1);
		GameStatus.fromBack = true;
		FadeImage.DOFade(1, 1f);
		completeImg.gameObject.SetActive(true);
		completeImg.DOFade(1, 3f);
		// The array includes completeImg's own Image first, so indices 1 and 2 are its first two
		// child images.
		var completeImages = completeImg.GetComponentsInChildren<Image>();
		completeImages[1].DOFade(1, 3f);
		completeImages[2].DOFade(1, 3f);
    }

    void SpawnItems()
    {
        coche1RotList = new List<GameObject>();
        coche2RotList = new List<GameObject>();
        coche3RotList = new List<GameObject>();
        coche4RotList = new List<GameObject>();
        taxiRotList = new List<GameObject>();
        // Each count is a float compared with an int index; each prefab is instantiated that many
        // times, hidden, parented under this object and pooled.
        for (int i = 0; i < coche1qty; i++)
        {
            GameObject go = Instantiate(coche1);
            go.SetActive(false);
            go.transform.parent = transform;
			coche1RotList.Add(go);
        }
        for (int i = 0; i < coche2qty; i++)
        {
            GameObject go = Instantiate(coche2);
            go.SetActive(false);
            go.transform.parent = transform;
			coche2RotList.Add(go);
        }
        for (int i = 0; i < coche3qty; i++)
        {
            GameObject go = Instantiate(coche3);
            go.SetActive(false);
            go.transform.parent = transform;
			coche3RotList.Add(go);
        }
        for (int i = 0; i < coche4qty; i++)
        {
            GameObject go = Instantiate(coche4);
            go.SetActive(false);
            go.transform.parent = transform;
			coche4RotList.Add(go);
        }
        for (int i = 0; i < taxiqty; i++)
        {
            GameObject go = Instantiate(taxi);
            go.SetActive(false);
            go.transform.parent = transform;
			taxiRotList.Add(go);
        }
    }

    public GameObject GetItem(items type)
    {
        // Takes the first pooled instance off its list so it is handed out only once; an empty
        // pool throws on the [0] index, and only values outside the enum return null.
        GameObject go = null;

        switch (type)
        {
            case items.coche1:
				go = coche1RotList[0];
				coche1RotList.Remove(go);
				break;
            case items.coche2:
				go = coche2RotList[0];
				coche2RotList.Remove(go);
				break;
            case items.coche3:
				go = coche3RotList[0];
				coche3RotList.Remove(go);
				break;
            case items.coche4:
				go = coche4RotList[0];
				coche4RotList.Remove(go);
				break;
            case items.taxi:
				go = taxiRotList[0];
				taxiRotList.Remove(go);
				break;
            default:
                return null;
        }

		return go;
    }

    void OnDestroy()
    {
        Instance = null;
    }
}
