/*
 * Point cursor: Next advances and returns false when done, while GetX and GetY read the current
 * point.
 */
namespace USMapSupport
{
	public interface IPointIterator
	{
		int GetX();
		int GetY();

		bool Next();
		short Count { get; }
	}
}
