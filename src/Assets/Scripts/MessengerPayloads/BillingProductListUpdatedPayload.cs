/*
 * Wraps one PurchasePackagesObj; Packages is set only in the constructor, its setter private.
 */
using Assets.Infrastructure.cyreno.Unity.Infrastructure.Purchasing.DataObjects;

namespace Assets.Scripts.MessengerPayloads
{
	public class BillingProductListUpdatedPayload
	{
	    public BillingProductListUpdatedPayload(PurchasePackagesObj packages)
	    {
	        Packages = packages;
	    }

	    public PurchasePackagesObj Packages { get; private set; }
	}
}
