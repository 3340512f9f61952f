/*
 * Lays out a group of inventory cells in rows of four and sizes its RectTransform to the row
 * count. The last row is padded with empty cells. Calling Init again destroys the previous cells
 * first.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Core;
using Data;
using UnityEngine;

public class UIInventoryGroup : MonoBehaviour {
    [SerializeField] private RectTransform transform;
    [SerializeField] private RectTransform elementsTransform;
    [SerializeField] private UIInventoryElement elementPrefab;
    [SerializeField] private int yOffset;

    private List<UIInventoryElement> elements;

    public void Init(List<ItemStaticData> items)
    {
        // Rows round up. 6 items give row 1 and remaining 2, so row becomes 2 and two empty cells
        // are added. 8 items give remaining 4, so there is no padding. 0 items give a height of
        // yOffset and no cells.
        var row = items.Count / 4;

        var remaining = 4 - items.Count % 4;
        
        row = remaining < 4 ? row + 1 : row;

        // Height is yOffset plus one prefab height per row; the width is kept as it is.
        transform.sizeDelta = new Vector2(transform.sizeDelta.x, yOffset + row * elementPrefab.GetComponent<RectTransform>().sizeDelta.y);

        if (elements?.Count > 0)
        {
            foreach (var el in elements)
            {
                Destroy(el.gameObject);
            }
        }
        
        elements = new List<UIInventoryElement>();
        
        foreach (var bean in items)
        {
            var element = Instantiate(elementPrefab, elementsTransform);
            element.Init(bean);
            
            elements.Add(element);
        }

        if (remaining < 4)
        {
            for (var i = 0; i < remaining; i++)
            {
                var element = Instantiate(elementPrefab, elementsTransform);
                element.Init(null);
                
                elements.Add(element);
            }
        }
    }
}
