/*
 * Loads the localized property values of each control on one page and groups them by control id.
 * PageControls runs a stored procedure for the url and reads rows carrying a control id, a
 * property name and a resource key. It resolves each key through LangResource with the given
 * resource id. Each PageControl keeps its values in a dictionary whose keys must exist before the
 * indexer can change them.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Specialized;
using System.Runtime;

namespace BranoRen
{
	/// <summary>
	/// PageControl 的摘要说明。
	/// </summary>
	public class PageControl
	{
		public PageControl()
		{
		}
		public PageControl(string contorlId)
		{
			_id = contorlId;
			_properties = new HybridDictionary();
		}
		public PageControl(string controlId,string property,object value)
		{
			_id = controlId;
			_properties = new HybridDictionary();
			_properties.Add(property,value);
		}

		public void AddNew(string property,object value)
		{
			// A property name that is already present makes the dictionary's Add throw.
			_properties.Add(property,value);	
		}
		public void Remove(string property)
		{
			if(_properties.Contains(property))
			{
				_properties.Remove(property);
			}
			else
			{
				throw new ArgumentNullException();
			}
		}
		public bool Exists(string property)
		{
			return _properties.Contains(property);
		}
		public object this[string property]
		{
			get
			{
				return _properties[property];
			}
			set
			{
				// Only existing properties can be set; an unknown name throws instead of being
				// added, while the getter returns null for it.
				if(_properties.Contains(property))
				{
					_properties[property] = value;
				}
				else
				{
					throw new ArgumentNullException();
				}
			}
		}
		public ICollection Properties
		{
			get
			{
				return _properties.Keys;
			}
		}
		public int Count
		{
			get
			{
				return _properties.Count;
			}
		}
		public string Id
		{
			get
			{
				return _id;
			}
		}

		private HybridDictionary _properties;
		private string  _id;		
	}

	public class PageControls
	{
		public PageControls(string url,int resId)
		{
			_controls = new ArrayList();
            // Quotes in the url are doubled so it stays inside the single-quoted argument.
            DataTable dt = DBClient.GetDBData("aspx_GetPageControl '" + (url ?? "").Replace("'", "''") + "'").Tables[0];
			if(dt.Rows.Count>0)
			{
				string strControlId="";
				PageControl aControl ;
				int i = 0;
				strControlId = dt.Rows[i]["controlId"].ToString();
				aControl = new PageControl(strControlId);
				// Consecutive rows with the same controlId form one control: rows A/text, A/width,
				// B/text give control A with two properties and control B with one. A controlId
				// that reappears after another id starts a second control.
				while(i < dt.Rows.Count)
				{
					aControl.AddNew(dt.Rows[i]["property"].ToString(),LangResource.GetString(resId,(int)dt.Rows[i]["Keys"]));
					i++;
					if(i == dt.Rows.Count)
					{
						_controls.Add(aControl);
					}
					else
					{
						if(strControlId != dt.Rows[i]["controlId"].ToString())
						{
							_controls.Add(aControl);
							if(strControlId != dt.Rows[i]["controlId"].ToString())
							{
								strControlId = dt.Rows[i]["controlId"].ToString();
								aControl = new PageControl(strControlId);
							}
						}
					}
				}
			}
		}

		public PageControl this [int index]
		{
			get
			{
				return (PageControl)_controls[index];
			}
		}

		public int Count
		{
			get
			{
				return _controls.Count;
			}
		}
		public void AddNew(PageControl control)
		{
			_controls.Add(control);
		}
		public void Remove(int i)
		{
			_controls.RemoveAt(i);
		}
		public bool ExistsControl(PageControl control)
		{
			return _controls.Contains(control);
		}
		private ArrayList _controls;
	}
}
