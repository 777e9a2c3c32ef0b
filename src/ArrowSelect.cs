/*
 * Shows one entry of items at a time: each step hides the current entry and shows its neighbour,
 * wrapping at both ends.
 */
using UnityEngine;
using DG.Tweening;

public class ArrowSelect : MonoBehaviour
{
    public GameObject[] items;
    int currentItem;

    public void Next()
    {
        items[currentItem].SetActive(false);
        currentItem += 1;
        // With 3 items, index 2 steps to 3 and wraps to 0.
        currentItem %= items.Length;
        items[currentItem].SetActive(true);   
    }

    public void Prev()
    {
        items[currentItem].SetActive(false);
        currentItem -= 1;
        currentItem = (currentItem < 0) ? items.Length - 1 : currentItem;
        items[currentItem].SetActive(true);
    }
}
