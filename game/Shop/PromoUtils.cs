using System.Collections.Generic;
using Data;

namespace Shop
{
    public static class PromoUtils
    {
        /// <summary>
        /// The shop pack promo types that the active promotions show. Packs without a promo
        /// (None) always show; a discount shows the Discount packs and a multiplier the Multiple
        /// ones. Other promotions change no pack list.
        /// </summary>
        public static List<ShopPackPromoType> Convert(List<PromoType> promoTypes)
        {
            var result = new List<ShopPackPromoType> { ShopPackPromoType.None };
            if (promoTypes == null)
            {
                return result;
            }

            foreach (PromoType promoType in promoTypes)
            {
                ShopPackPromoType packPromoType;
                switch (promoType)
                {
                    case PromoType.Discount:
                        packPromoType = ShopPackPromoType.Discount;
                        break;
                    case PromoType.Multiplier:
                        packPromoType = ShopPackPromoType.Multiple;
                        break;
                    default:
                        continue;
                }

                if (!result.Contains(packPromoType))
                {
                    result.Add(packPromoType);
                }
            }

            return result;
        }
    }
}
