// Plain stand-in for Unity IAP's UnityEngine.Purchasing namespace (the store itself is stubs/Game/IAPManager).
namespace UnityEngine.Purchasing
{
    public enum ProductType { }
}
