/*
 * Collects keyed values of a few fixed types in one dictionary and turns them into XML and back.
 * Callers fill an instance with Encode and pass it to Serialize, which returns a string wrapped in
 * a game root. Later, Deserialize finds the first coder element in that string and rebuilds the
 * dictionary through ReadXml, and the Decode methods read values back by key. Each value becomes
 * an element named after its type, carrying a key attribute plus either a value attribute or
 * component attributes.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using System.IO;

public class Coder
{
	/// <summary>
	/// Holds every encoded value boxed by key; the runtime type of each entry decides which XML
	/// element WriteXml emits for it.
	/// </summary>
	readonly Dictionary<string,object> data = new Dictionary<string,object>();
	
	/// <summary>
	/// Output has the shape of a game root holding one coder element; the string is taken only
	/// after both writers are flushed, so buffered text is included.
	/// </summary>
	public static string Serialize(Coder coder)
    {
		StringWriter str = new StringWriter();
		
		XmlWriter writer = new XmlTextWriter(str);
        writer.WriteStartDocument();
		writer.WriteStartElement("game");
		coder.WriteXml(writer);
        writer.WriteEndElement();
		writer.WriteEndDocument();
		writer.Flush();
		str.Flush();
		
		Debug.Log(str.ToString());
		return str.ToString();
    }
	
	/// <summary>
	/// Returns null for null or empty input and when no coder element appears; otherwise the first
	/// coder element found at any depth is parsed and later ones are ignored.
	/// </summary>
	public static Coder Deserialize(string data)
	{
		Debug.Log(data);
		
		if (data != null && data.Length > 0)
		{
			StringReader strings = new StringReader(data);
			 
			XmlTextReader reader = new XmlTextReader(strings);
			// With no resolver, external resources referenced by the text are not fetched.
			reader.XmlResolver = null;
			while (reader.Read())
			{
				switch (reader.NodeType)
				{
				case XmlNodeType.Element:
					if (reader.LocalName == "coder")
					{
						Coder coder = new Coder();
						coder.ReadXml(reader.ReadSubtree());
						return coder;
					}
					break;
				}
			}
		}
		return null;
	}
	
#region -Encode-
	
	/// <summary>
	/// Every Encode overload goes through Dictionary.Add, so reusing a key, even with another type,
	/// throws an ArgumentException.
	/// </summary>
	public void Encode(string akey, string val)
	{
		data.Add(akey, val);
	}
	
	public void Encode(string akey, int val)
	{
		Debug.Log(akey);
		data.Add (akey, val);
	}
	
	public void Encode(string akey, float val)
	{
		data.Add (akey, val);
	}
	
	public void Encode(string akey, Vector3 val)
	{
		data.Add (akey, val);
	}
	
	public void Encode(string akey, Quaternion val)
	{
		data.Add (akey, val);
	}
	
	public void Encode(string akey, bool val)
	{
		data.Add (akey, val);
	}
	
	public void Encode(string akey, GameObject obj)
	{
	}
	
	public void Encode(string akey, int[] array)
	{
		data.Add (akey, array);
	}
	
#endregion
#region -Decode-
	
	/// <summary>
	/// Like every Decode method here except DecodeInt, this casts the stored object directly. A
	/// missing key throws KeyNotFoundException, and a value stored as another type throws
	/// InvalidCastException.
	/// </summary>
	public string DecodeString(string key)
	{
		return (string)data[key];
	}
    
	/// <summary>
	/// Unlike the other Decode methods, a missing key yields 0 instead of an exception; a present
	/// value of another type still fails the cast.
	/// </summary>
	public int DecodeInt(string key)
	{
		object val;
 		if (data.TryGetValue(key, out val)) {
	        return (int)val;
		}
		return 0;
	}
	
	public bool DecodeBool(string key)
	{
		return (bool)data[key];
	}
	
	public float DecodeFloat(string key)
	{
		return (float)data[key];
	}
	
	public Vector3 DecodeVector3(string key)
	{
		return (Vector3)data[key];
	}
	
	public Quaternion DecodeQuaternion(string key)
	{
		return (Quaternion)data[key];
	}
	
	public int[] DecodeIntArray(string key)
	{
		return (int[])data[key];
	}
#endregion
	
    /// <summary>
    /// Expects the reader at or before a coder element. Each child element adds one entry, and the
    /// loop stops at the first node that is not an element, such as the closing coder tag.
    /// </summary>
    public void ReadXml(XmlReader reader)
    {
		if (reader.MoveToContent() == XmlNodeType.Element && reader.LocalName == "coder")
		{
			while (reader.Read())
			{
				if (reader.NodeType == XmlNodeType.Element)
				{
					switch (reader.LocalName)
					{
					case "string":
						data.Add(reader["key"], reader["value"]);
						break;
					case "bool":
						data.Add(reader["key"], bool.Parse(reader["value"]));
						break;
					case "int":
						data.Add(reader["key"], int.Parse(reader["value"]));
						break;
					case "float":
						data.Add(reader["key"], float.Parse(reader["value"]));
						break;
					case "vector3":
					{
						Vector3 v = new Vector3(float.Parse(reader["x"]),
						                        float.Parse(reader["y"]),
						                        float.Parse(reader["z"]));
						data.Add(reader["key"], v);
					}
						break;
					case "quaternion":
					{
						Quaternion v = new Quaternion(float.Parse(reader["x"]),
						                              float.Parse(reader["y"]),
						                              float.Parse(reader["z"]),
						                              float.Parse(reader["w"]));
						data.Add(reader["key"], v);
					}
						break;
					// Item child elements are read through a subtree reader and their text is
					// parsed as ints, then stored as an array; for example, items 3 and 7 give new
					// int[] {3, 7}.
					case "int-array":
					{
						var key = reader["key"];
						var subreader = reader.ReadSubtree();
						List<int> l = new List<int>();
						while (subreader.Read())
						{
							if (subreader.NodeType == XmlNodeType.Element)
							{
								if (subreader.LocalName == "item")
								{
									subreader.MoveToContent();
								   	l.Add(int.Parse(reader.ReadString()));
								}
							}
						}
						data.Add(key, l.ToArray());
						break;
					}
					}
				}
				else
					break;
			}
		}
   	}

   	/// <summary>
   	/// Picks the element by exact runtime type, so a stored value of any type not matched below
   	/// writes nothing; numbers are written with their ToString text.
   	/// </summary>
   	public void WriteXml(XmlWriter writer)
    {
		writer.WriteStartElement("coder");
		
		foreach (KeyValuePair<string,object> item in data)
		{
			if (item.Value.GetType() == typeof(string))
			{
				writer.WriteStartElement("string");
				writer.WriteAttributeString("key", item.Key);
				writer.WriteAttributeString("value", item.Value.ToString());
				writer.WriteEndElement();
			}
			else if (item.Value.GetType() == typeof(bool))
			{
				writer.WriteStartElement("bool");
				writer.WriteAttributeString("key", item.Key);
				writer.WriteAttributeString("value", item.Value.ToString());
				writer.WriteEndElement();
			}
			else if (item.Value.GetType() == typeof(int))
			{
				writer.WriteStartElement("int");
				writer.WriteAttributeString("key", item.Key);
				writer.WriteAttributeString("value", item.Value.ToString());
				writer.WriteEndElement();
			}
			else if (item.Value.GetType() == typeof(float))
			{
				writer.WriteStartElement("float");
				writer.WriteAttributeString("key", item.Key);
				writer.WriteAttributeString("value", item.Value.ToString());
				writer.WriteEndElement();
			}
			else if (item.Value.GetType() == typeof(Vector3))
			{
				writer.WriteStartElement("vector3");
				writer.WriteAttributeString("key", item.Key);
				Vector3 vector = (Vector3)item.Value;
				writer.WriteAttributeString("x", vector.x.ToString());
				writer.WriteAttributeString("y", vector.y.ToString());
				writer.WriteAttributeString("z", vector.z.ToString());
				writer.WriteEndElement();
			}
			else if (item.Value.GetType() == typeof(Quaternion))
			{
				writer.WriteStartElement("quaternion");
				writer.WriteAttributeString("key", item.Key);
				Quaternion q = (Quaternion)item.Value;
				writer.WriteAttributeString("x", q.x.ToString());
				writer.WriteAttributeString("y", q.y.ToString());
				writer.WriteAttributeString("z", q.z.ToString());
				writer.WriteAttributeString("w", q.w.ToString());
				writer.WriteEndElement();
			}
			else if (item.Value is int[])
			{
				writer.WriteStartElement("int-array");
				writer.WriteAttributeString("key", item.Key);
				foreach (int v in (int[])item.Value)
				{
					writer.WriteElementString("item", v.ToString());
				}
				writer.WriteEndElement();
			}
		}
		
		writer.WriteEndElement();
	}
}
