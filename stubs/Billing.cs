// Stand-in for the app store's billing: no store exists here. Every purchase is logged and answers
// unpaid; only a test's own call may set Paid (the example cannot reach it).
using System.Runtime.CompilerServices;
using UnityEngine;

[assembly: InternalsVisibleTo("Tests")]

public static class Billing
{
    internal static bool Paid;

    /// <summary>
    /// Asks the store to buy a product: true when it was paid.
    /// </summary>
    public static bool Buy(string product)
    {
        Debug.Log("Billing: " + product + (Paid ? " paid" : " not paid"));
        return Paid;
    }
}
