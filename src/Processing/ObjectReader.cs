using System.ComponentModel;
using System.Collections.Specialized;

namespace Evnovio.DealAxis.Client.Processing
{
	/// <summary>
	/// Reads objects.
	/// </summary>
	public class ObjectReader
	{
		/// <summary>
		/// Reads the properties of an object and returns the results in a NameValueCollection.
		/// </summary>
		/// <param name="p_object">The object to check.</param>
		/// <returns>The properties and their results.</returns>
		public static NameValueCollection ReadProperties(object p_object)
		{
			NameValueCollection results = new NameValueCollection();

			// Properties come from TypeDescriptor rather than plain reflection, so custom
			// descriptors on the object are honoured.
			PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(p_object);
			foreach(PropertyDescriptor property in properties)
			{
				try
				{
					object value = property.GetValue(p_object);
					if (value != null)
					{
						// Only a value that is itself an enumerator is expanded; an enumerable
						// such as a list or dictionary goes through ToString as one value. Each
						// item then adds under the same name, so the collection joins them with
						// commas.
						System.Collections.IEnumerator ienum = value as System.Collections.IEnumerator;
						if (ienum != null)
						{
							while (ienum.MoveNext())
							{
								results.Add(property.Name, ienum.Current.ToString());
							}
						}
						else
						{
							results.Add(property.Name, value.ToString());
						}
					}
				}
				catch
				{
				}
			}

			return results;
		}
	}
}
