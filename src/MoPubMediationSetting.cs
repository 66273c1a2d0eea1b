/*
 * Dictionary of mediation settings, seeded with the ad vendor under "adVendor".
 */
using System.Collections.Generic;

public class MoPubMediationSetting : Dictionary<string, object>
{
    public MoPubMediationSetting(string adVendor)
    {
        Add("adVendor", adVendor);
    }
}
