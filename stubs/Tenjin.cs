// Stand-in for the Tenjin attribution SDK (Tenjin, BaseTenjin): prints each event and transaction.
using System.Globalization;

public static class Tenjin
{
    private static readonly BaseTenjin instance = new BaseTenjin();

    /// <summary>
    /// Ignores the API key, which the real SDK uses to identify the app.
    /// </summary>
    public static BaseTenjin getInstance(string apiKey)
    {
        return instance;
    }
}

public class BaseTenjin
{
    public void Connect()
    {
        StandIn.Driver.Output("Tenjin: connect");
    }

    public void SendEvent(string name)
    {
        StandIn.Driver.Output("Tenjin event: " + name);
    }

    public void Transaction(string productId, string currencyCode, int quantity, double unitPrice,
        string transactionId, string receipt, string signature)
    {
        string id = transactionId == null ? "" : " transactionId=" + transactionId;
        StandIn.Driver.Output(string.Format(CultureInfo.InvariantCulture, "Tenjin transaction: {0} {1} {2} {3}{4} receipt={5} signature={6}",
            productId, currencyCode, quantity, unitPrice, id, receipt, signature));
    }
}
