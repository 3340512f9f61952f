namespace Data
{
    public static class StaticDataExtensions
    {
        /// <summary>
        /// Finds the girl and her outfit whose item is `itemId`; both are null when no outfit uses
        /// that item.
        /// </summary>
        public static void GetGirlAndOutfitInfoByItemId(this StaticData data, int itemId, out GirlOutfitInfo outfit, out GirlStaticData girl)
        {
            outfit = null;
            girl = null;
            if (data == null || data.Girls == null)
            {
                return;
            }

            foreach (GirlStaticData girlData in data.Girls)
            {
                if (girlData == null || girlData.Outfits == null)
                {
                    continue;
                }

                foreach (GirlOutfitInfo outfitInfo in girlData.Outfits)
                {
                    if (outfitInfo != null && outfitInfo.Item != null && outfitInfo.Item.Id == itemId)
                    {
                        outfit = outfitInfo;
                        girl = girlData;
                        return;
                    }
                }
            }
        }
    }
}
