/*
 * Shows a discount given as a fraction as a percentage, so 0.25 displays as "25%".
 */
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;

public class UIDiscountItem : MonoBehaviour
{
    [SerializeField]
    private Text discountValue;

    public void Init(float discount)
    {
        discountValue.text = $"{discount*100}%";
    }
}
