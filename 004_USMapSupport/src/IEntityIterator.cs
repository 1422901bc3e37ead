/*
 * Pull-style entity sequence; Map's Next returns null once entities run out.
 */
namespace USMapSupport
{
	public interface IEntityIterator
	{
		Entity Next();
	}
}
