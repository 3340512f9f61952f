/*
 * Fills one fact row with localized text: the title key is always set, while the description key
 * is used only once the fact is open and otherwise falls back to a placeholder key.
 */
using Data;
using UnityEngine;

namespace UI
{
    public class UIGirlFact : MonoBehaviour
    {
        [SerializeField] LocalizedText title;
        [SerializeField] LocalizedText description;
        
        public void Init(GirlFact fact)
        {
            title.SetLocalizationKey(fact.TitleKey);

            if (fact.IsOpen)
            {
                description.SetLocalizationKey(fact.DescriptionKey);
            }
            else
            {
                description.SetLocalizationKey("unknown");
            }
        }
    }
}
