using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Linq;

namespace HTTP
{
  /// <summary>
  /// HTTP Headers container
  /// </summary>
  public class Headers
	{
		/// <summary>
		/// Each name maps to a list, so a repeated header keeps every value in the order it was
		/// added.
		/// </summary>
		private System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> headers = new Dictionary<string, List<string>>();

		/// <summary>
		/// Adds a new header
		/// </summary>
		/// <param name='name'>
		/// Name.
		/// </param>
		/// <param name='value'>
		/// Value.
		/// </param>
		public void Add(string name, string value)
		{
			var l = this.GetAll(name); 
			l.Add(value);
		}

		/// <summary>
		/// Returns the value of a named header
		/// </summary>
		/// <returns>
		/// The value of the header or 'string.Empty'
		/// </returns>
		/// <param name='name'>
		/// Name.
		/// </param>
		public string Get(string name)
		{
			var l = this.GetAll(name); 
			if (l.Count == 0)
				return string.Empty;
			return l[0];
		}
		
		
		public bool Contains(string name)
		{
			var l = this.GetAll(name);
			if (l.Count == 0)
 				return false;
			return true;
		}

		/// <summary>
		/// Get all values assigned to a name
		/// </summary>
		/// <returns>The all.</returns>
		/// <param name="name">Name.</param>
		public List<string> GetAll(string name)
		{
			foreach (string k in headers.Keys)
				{
				// Names match case-insensitively. A miss creates and stores an empty list, so Get
				// and Contains also add an entry for an unknown name.
				if (string.Compare(name, k, true) == 0)
					return headers[k];
				}
			var l = new List<string>();
			headers.Add(name, l);
			return l;		
		}
		
		
		public void Set(string name, string value)
		{
			var l = this.GetAll(name); 
			l.Clear();
			l.Add(value);			
		}
		
		/// <summary>
		/// Removes the given header
		/// </summary>
		/// <param name="name">Name.</param>
		public void Pop(string name)
		{
			// Unlike GetAll, this uses the dictionary's exact-case key, so a name that differs
			// only in case is left in place.
			if (headers.ContainsKey(name))
				headers.Remove(name);
		}
		
		/// <summary>
		/// Writes all headers to a stream
		/// </summary>
		public void Write(BinaryWriter stream)
		{
			// This writes one "name: value" line per value, so a name with an empty list writes
			// nothing.
			foreach (var k in headers.Keys)
				foreach (var v in headers[k])
					{
						stream.Write(System.Text.Encoding.ASCII.GetBytes((k + ": " + v)));
						stream.Write(Request.EOL);
					}			
		}
		
		/// <summary>
		/// Lists all header fields
		/// </summary>
		public List<string> Keys
		{
			get { return headers.Keys.ToList (); }
		}
		
		/// <summary>
		/// Empties all the Headers
		/// </summary>
		public void Clear()
		{
			headers.Clear();
		}
	}
}
