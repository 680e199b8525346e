namespace Assets.Infrastructure.cyreno.Unity.Infrastructure.Purchasing.DataObjects
{
	/// <summary>
	/// SpecialSaleItem state.
	/// </summary>
	public enum SpecialSaleItemState
	{
		/// <summary>
		/// Item not initialized.
		/// </summary>
		None,

		/// <summary>
		/// Item was bought.
		/// </summary>
		Bought,

		/// <summary>
		/// Item is Active (shown and not yet purchased).
		/// </summary>
		Active,

		/// <summary>
		/// Next item.
		/// </summary>
		Next,

		/// <summary>
		/// Item didn't qualify and will be removed
		/// </summary>
		Hidden
	}
}
