namespace USMapGraphics
{
	/// <summary>
	/// The zoom proportions, inclusive, between which a map layer is visible.
	/// </summary>
	public class Layer
	{
		double min;
		double max;

		public Layer(double min, double max)
		{
			this.min = min;
			this.max = max;
		}

		public double Min { get { return min; } }
		public double Max { get { return max; } }
	}
}
