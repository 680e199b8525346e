/*
 * Holds the credit amount and the redeemed and expired flags for "BonusCouponDialog". Both flags
 * default to false, which the dialog treats as a collectable coupon.
 */
using Assets.Scripts.Common.Dialogs;

namespace Assets.Dialogs.BonusCouponDialog.Scripts {
    public class BonusCouponDialogPayload : BaseOpenDialogPayload {
        public BonusCouponDialogPayload(DialogPriority priority, int credits, bool isRedeemed = false, bool isExpired = false) : base("BonusCouponDialog", priority) {
            Credits = credits;
            IsRedeemed = isRedeemed;
            IsExpired = isExpired;
        }

        public int Credits { get; private set; }

        public bool IsRedeemed { get; private set; }

        public bool IsExpired { get; private set; }
    }
}
