/*
 * Carries the source page, target page and an optional payload through one navigation.
 */
namespace ZalnoVel.UI.UIManagement.DataStruct
{
    class NavigationParams
    {
        public PAGE sourcePageEnum {get; set;}
        public PAGE targetPageEnum { get; set; }
        public object deliverParams;
    }
}
