namespace NineRays.Decompiler
{
	using System;
	using System.Windows.Forms;
	
	/// <summary>
	/// Declares an internal attribute type that carries no data; its constructor is empty.
	/// </summary>
	internal class NotDecompile : System.Attribute
	{
		public NotDecompile()
		{
	}
	}
}
