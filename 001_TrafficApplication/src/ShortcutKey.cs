/*
 * Pairs a name with an integer value and compares keys by both.
 */
namespace TrafficApplication
{
	public class ShortcutKey
	{
		private string name_;
		private int value_;

		public string Name{ get { return name_; } }
		public int Value{ get { return value_; } }

		public ShortcutKey( string name, int value ){
			name_ = name;
			value_ = value;
		}

		public override bool Equals( object right ){
			if( right == null ){
				return false;
			}
			if( this.GetType() != right.GetType() ){
				return false;
			}
			// Objects of another runtime type, including subclasses, never equal this key; keys of
			// the same type compare both name and value.
			return Equals( this, right as ShortcutKey );
		}

		/// <summary>
		/// Keys that are equal have the same value, so they hash alike.
		/// </summary>
		public override int GetHashCode(){
			return value_;
		}

		private bool Equals( ShortcutKey a, ShortcutKey b ){

			return a.name_ == b.name_ && a.value_ == b.value_;

		}

	}
}
