/*
 * Declares an attribute with no members. It can mark classes, members, parameters and other code
 * elements at most once each, passes to derived classes, and is hidden from editor member lists.
 */
namespace NineRays.Decompiler
{
	using System;
	using System.ComponentModel;


	[AttributeUsage( AttributeTargets.Class | AttributeTargets.Constructor | AttributeTargets.Delegate |
		AttributeTargets.Enum | AttributeTargets.Event | AttributeTargets.Field | AttributeTargets.Interface |
		AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Struct,
		AllowMultiple = false, Inherited = true )]
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal class NotDecompile : System.Attribute
	{
		/// <summary>
		///  constructs a NotDecompile object.
		/// </summary>
		public NotDecompile()
		{		
		}
	}
}
