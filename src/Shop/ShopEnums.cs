/*
 * Declares shop enums for exit reasons, purchase status, mailcat animations and topics, product
 * categories, restore results, device modes and viewing modes, each numbered from 0.
 */
namespace Shop
{
    public enum ExitShopReason
    {
        HIT_EXIT_BUTTON,
        BOUGHT_GAME,
        BOUGHT_FURNITURE
    }

    public enum IAPStatus
    {
        /// <summary>
        /// UNKNOWN is 0, so an unset IAPStatus never reads as PURCHASED.
        /// </summary>
        UNKNOWN,
        PURCHASED
    }

    public enum MailcatAnim
    {
        /// <summary>
        /// These members are lowercase, unlike the rest. If they are ever matched against names as
        /// strings, their spelling and case must stay exactly as they are.
        /// </summary>
        sad,
        laughshy,
        takegame,
        impatient,
        love,
        sleepy,
        showbag,
        closebag,
        waiting,
        blink,
        grabbelly,
        idle,
        hop
    }

    public enum MailcatTopic
    {
        HELLO,
        BYE,
        WAIT,
        CATEGORY_CHANGE_FURNITURE,
        CATEGORY_CHANGE_GAMES,
        BOUGHT,
        PERSONAL,
        CATEGORY_EMPTY_CATEGORY
    }

    public enum ProductCategory
    {
        GAMES,
        FURNITURE
    }

    public enum PurchaseRestoreResult
    {
        CONTINUING,
        FAILED_UNKNOWN,
        ERROR_UNAVAILABLE_PLATFORM
    }

    public enum ShopDeviceMode
    {
        PHONE,
        TABLET
    }

    public enum ViewingMode
    {
        ACCORDION,
        CLOSER_LOOK
    }
}
