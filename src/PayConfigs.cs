/*
 * Loads the "speciallv" config into a dictionary of PayConfig keyed by id. GetPay returns null for
 * an unknown id or before Load has run.
 */
using System.Collections.Generic;
using UnityEngine;

public static class PayConfigs
{

    private static Dictionary<int, PayConfig> Pays = new Dictionary<int, PayConfig>();

    public static PayConfig GetPay(int id)
    {
        Pays.TryGetValue(id, out var item);
        return item;
    }

    public static void Load()
    {
        foreach (SafeDictionary<string, string> row in new ConfigReader("speciallv"))
        {
            var pay = new PayConfig()
            {
                Id = row["id"],
                Bg = "UI/" + (string)row["picture"],
                Title = row["paytitle"],
                Desc = row["paydesc"],
                Off = row["payoff"],
                Color = row["paycolor"],
                Price = row["pricevideo"],
                IapId = row["pricepay"],
                FragNum = row["suipiannum"]
            };
            // Add throws if two rows share an id.
            Pays.Add(pay.Id, pay);
        }
    }
}
