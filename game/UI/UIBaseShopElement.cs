/*
 * Empty MonoBehaviour base; UIShopView keeps its shop cards, of both kinds, in one list of this
 * type.
 */
using UnityEngine;

namespace UI
{
    public class UIBaseShopElement: MonoBehaviour
    {
        
    }
}
