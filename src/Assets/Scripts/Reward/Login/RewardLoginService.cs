/*
 * Sends the three login-reward requests through Service.Execute, each with its own service author
 * and product and a RewardLoginJo result. None of them asks for the loading overlay.
 */
using System;

public static class RewardLoginService
{
    public static void LoginStamp(Action<RewardLoginJo> success, Action failure, bool give)
    {
        ServiceAuthor author = ServiceAuthor.Evvibex;
        Enum product = Evvibex.RewardLoginStamp;
        int?[] integers = new int?[1];

        // The give flag travels as the only int parameter, 1 for true and 0 for false.
        integers[0] = (!give) ? 0 : 1;
        Service.Execute<RewardLoginJo>(author, product, integers, null, null, success, failure);
    }

    public static void LoginLimit(Action<RewardLoginJo> success, Action failure)
    {
        ServiceAuthor author = ServiceAuthor.Evvibex;
        Enum product = Evvibex.RewardLoginLimit;
        // This request carries no parameters.
        Service.Execute<RewardLoginJo>(author, product, null, null, null, success, failure);
    }

    public static void LoginStartDash(Action<RewardLoginJo> success, Action failure, bool give)
    {
        ServiceAuthor author = ServiceAuthor.Peltetix;
        Enum product = Peltetix.RewardLoginStartDash;
        int?[] integers = new int?[1];

        integers[0] = (!give) ? 0 : 1;
        Service.Execute<RewardLoginJo>(author, product, integers, null, null, success, failure);
    }
}
