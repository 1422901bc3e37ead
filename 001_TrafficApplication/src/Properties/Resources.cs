/*
 * Gives typed access to the assembly's string table. The ResourceManager is built on first use and
 * then reused. Each string property looks up its key with the Culture value; while that is null,
 * the current UI culture applies.
 */
using System.Reflection;
using System.Resources;
using System.Globalization;

namespace TrafficApplication.Properties
{
	/// <summary>
	/// Defines a strongly-typed accessor for the string table in 
	/// the assembly's .resource file.
	/// </summary>
	internal class Resources
	{
		internal Resources () {}

		private static ResourceManager _resourceMan;
		private static CultureInfo _resourceCulture;
		
		internal static System.Resources.ResourceManager ResourceManager 
		{
			get 
			{
				if (_resourceMan == null)
				{
					ResourceManager temp = new ResourceManager("TrafficApplication.Properties.Resources", typeof(Resources).Assembly);
					_resourceMan = temp;
				}
				return _resourceMan; 
			}
		}
		
		internal static CultureInfo Culture 
		{
			get 
			{
				return _resourceCulture;
			}
			set 
			{
				_resourceCulture = value;
			}
		}
	
		internal static string AboutEULA 
		{
			get 
			{
				// GetString returns null when no resource has this key.
				return ResourceManager.GetString("AboutEULA", _resourceCulture);
			}
		}
		
		internal static string Disclaimer 
		{
			get 
			{
				return ResourceManager.GetString("Disclaimer", _resourceCulture);
			}
		}
	}
}
