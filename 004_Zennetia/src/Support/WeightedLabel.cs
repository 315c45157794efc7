namespace Support
{
	/// <summary>
	/// A label with an order and a weight.
	/// </summary>
	internal class WeightedLabel{
		/// <summary>
		/// The order of the label.
		/// </summary>
		public int Order;
		/// <summary>
		/// The weight of the label.
		/// </summary>
		public float Weight;
		/// <summary>
		/// The label text.
		/// </summary>
		public string Label;
	}
}
