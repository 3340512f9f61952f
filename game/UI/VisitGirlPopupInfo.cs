/*
 * Plain data for a visit-girl popup: its type, zone, girls list, selected girl and the menu button
 * it came from.
 */
using System.Collections.Generic;
using Data;

namespace UI
{
    public class VisitGirlPopupInfo
    {
        public VisitGirlPopupType Type;
        public ZoneData ZoneData;
        public List<int> Girls;
        public GirlStaticData SelectedGirl;
        public UIMainMenuButtonType From;
    }
}
