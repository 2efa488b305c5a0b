using System;
using System.Xml;
using System.Xml.Serialization;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Text;


namespace BranoRen
{
	/// <summary>
	/// Maps one &lt;Item Text="..." Value="..."/&gt; element of the list that SetCollectionProperty
	/// reads.
	/// </summary>
	[XmlRoot(ElementName="Item")]
	public struct Item
	{
		[XmlAttribute(AttributeName="Text")]
		public string Text;
		[XmlAttribute(AttributeName="Value")]
		public string Value;
		public Item (string text, string value)
		{
			this.Text = text;
			this.Value = value;
		}
	}
	/// <summary>
	/// 多语言实现基类
	/// </summary>
	public class LocalizedUtil
	{
		/// <summary>
		/// Sets one property by name from a string. With an empty controlName the property is
		/// looked up on form itself, otherwise on its field named controlName. A missing field, a
		/// null field or an unknown property is skipped without error.
		/// </summary>
		public static void LocalizedComponent(object form, string controlName, string property, string value)
		{
			//The PropertyDescriptorCollection of the value type
			PropertyDescriptorCollection valuePdc;
			//The collection value instance
			object collectionValue;
			//Form type
			Type formType = form.GetType();
			//Set the collection property, e.g: ImageList.Images and ListView.Columns
			if(controlName.Trim().Length != 0)
			{
				// DeclaredOnly means only fields declared on form's own type are found, not fields
				// inherited from a base class.
				BindingFlags fieldBindingFlag = BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public |  BindingFlags.Static | BindingFlags.DeclaredOnly;
				FieldInfo fieldInfo = formType.GetField(controlName,fieldBindingFlag);
				if (fieldInfo == null)
					return;
				Type valueType = fieldInfo.FieldType;
				collectionValue =  fieldInfo.GetValue(form);
				if (collectionValue == null)
					return;
				valuePdc = TypeDescriptor.GetProperties(valueType);
			}
			else
			{
				valuePdc = TypeDescriptor.GetProperties(formType);
				collectionValue = form;
			}

			if (valuePdc[property]!=null)
			{
				PropertyDescriptor pd =valuePdc[property];
				SetControlProperty(collectionValue,pd,value);
			}
		}
		/// <summary>
		/// The internal implementation to set the property
		/// </summary>
		/// <param name="control">Target object</param>
		/// <param name="pd">PropertyDescriptor of the target object</param>
		/// <param name="value">Value to set</param>
		private static void SetControlProperty(object control, PropertyDescriptor pd, object value)
		{
			//Check the type converter first
			//Int16 Enum  enumerable
			if (pd.PropertyType.GetInterface("ICollection") != null)
			{
				// Collections are checked first, so their value is parsed as an item list rather
				// than converted. If no branch applies, the property is left unchanged.
				SetCollectionProperty(control,pd,value);
			}
			else if (pd.PropertyType == value.GetType()) //Set the value directly if type is match
			{
				pd.SetValue(control,value);
			}
			else if (TypeDescriptor.GetConverter(pd.PropertyType).CanConvertFrom(value.GetType()))
			{
				//Convert the value first, then set it
				pd.SetValue(control,TypeDescriptor.GetConverter(pd.PropertyType).ConvertFrom(value));
			}
		}
		/// <summary>
		/// The internal implemetion of setting the collection property
		/// </summary>
		/// <param name="control">Target object</param>
		/// <param name="pd">PropertyDescriptor of target object</param>
		/// <param name="value">Item list in a xml format</param>
		private static void SetCollectionProperty(object control, PropertyDescriptor pd, object value)
		{
			//Two possible ways to add item, ObjectCollection.Add and IListCollection.Add
			//ListView.Columns.Add (ColumnHeader) not ListItem
			Type[] firstAddMethodParameter = {typeof(String)};
			Type[] secondAddMethodParameter = {typeof(System.Web.UI.WebControls.ListItem)};
			// The collection must offer Add(string) or Add(ListItem). When both exist,
			// Add(ListItem) is used so each Item's Value is kept.
			MethodInfo firstAddMethod = pd.PropertyType.GetMethod("Add",firstAddMethodParameter);
			MethodInfo secondAddMethod = pd.PropertyType.GetMethod("Add",secondAddMethodParameter); 
			if ((null == firstAddMethod) && (null==secondAddMethod))
				throw new ArgumentException("Element_InvalidCollection : " + control.ToString() + " " + pd.Name);
			//Get the collection object
			object collection = control.GetType().GetProperty(pd.Name).GetGetMethod().Invoke(control,null);
			// Existing entries are cleared so the list is replaced rather than extended. A type
			// without a parameterless Clear keeps its old entries.
			if (((ICollection)collection).Count > 0)
			{
				Type[] types= new Type[0];
				MethodInfo mi = pd.PropertyType.GetMethod("Clear",types);
				if (null!=mi)
					mi.Invoke(collection,null);
			}
			StringReader strReader = new StringReader(GetXmlString(value.ToString()));
			XmlReaderSettings readerSettings = new XmlReaderSettings();
			// The reader loads no DTD and resolves no external resource.
			readerSettings.DtdProcessing = DtdProcessing.Prohibit;
			readerSettings.XmlResolver = null;
			XmlReader xmlReader = XmlReader.Create(strReader, readerSettings);
			//Deserialize from xml to item class
			XmlSerializer serializer = new XmlSerializer(typeof(Item[]));
			// ArrayOfItem is XmlSerializer's default root for Item[]. For example, <Item
			// Text="Yes" Value="1"/><Item Text="No" Value="0"/> gives two items.
			Item[] itemArray  = serializer.Deserialize(xmlReader) as Item[];
			for (int i = 0; i < itemArray.Length; i ++)
			{
				if (null == secondAddMethod)
				{
					string[] param1 = {itemArray[i].Text};
					firstAddMethod.Invoke(collection,param1);
				}
				else
				{
					System.Web.UI.WebControls.ListItem[] param2 = {new System.Web.UI.WebControls.ListItem(itemArray[i].Text,itemArray[i].Value)};
					secondAddMethod.Invoke(collection,param2);
				}
			}
		}
		/// <summary>
		/// Convert a raw string to valid xml format
		/// </summary>
		/// <param name="s">Raw string</param>
		/// <returns>Formatted xml string</returns>
		private static string GetXmlString(string s)
		{
			StringBuilder  result = new StringBuilder();
			// The utf-16 declaration matches the in-memory string read through StringReader. The
			// value is inserted unescaped, so it must be well-formed Item elements.
			result.Append("<?xml version=\"1.0\" encoding=\"utf-16\"?>");
			result.Append("<ArrayOfItem xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">");
			result.Append(s);
			result.Append("</ArrayOfItem>");
			return result.ToString();
		}
	}
}
