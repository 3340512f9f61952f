/*
 * Shows one page at a time from a list of RectTransforms. Previous and next buttons move between
 * the pages and hide at either end.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIPageContainer : MonoBehaviour {
    [SerializeField]
    private List<RectTransform> pages;

    [SerializeField]
    private Button nextPage;

    [SerializeField]
    private Button previousPage;

    private int currentPageIndex;

    public void Init() {
        // No prefab is drawn here: with no pages listed, the children other than the arrows are
        // the pages.
        if (pages.Count == 0) {
            foreach (Transform child in transform) {
                if (child != nextPage.transform && child != previousPage.transform)
                    pages.Add((RectTransform)child);
            }
        }

        currentPageIndex = 0;
        ShowCurrentPage();

        previousPage.onClick.AddListener(OnPreviousPageButtonClick);
        nextPage.onClick.AddListener(OnNextPageButtonClick);
    }

    private void OnPreviousPageButtonClick() {
        // The index is clamped to the list, so clicking past either end keeps the same page.
        currentPageIndex = Mathf.Max(0, currentPageIndex - 1);
        ShowCurrentPage();
    }

    private void OnNextPageButtonClick() {
        currentPageIndex = Mathf.Min(pages.Count - 1, currentPageIndex + 1);
        ShowCurrentPage();
    }

    private void ShowCurrentPage() {
        if (pages != null) {
            foreach (var page in pages) {
                page.gameObject.SetActive(false);
            }

            pages[currentPageIndex].gameObject.SetActive(true);

            // Example: with three pages at index 2, the previous arrow stays visible and the next
            // arrow hides, since 2 is not below 2.
            previousPage.gameObject.SetActive(currentPageIndex > 0);
            nextPage.gameObject.SetActive(currentPageIndex < pages.Count - 1);
        }
    }
}
