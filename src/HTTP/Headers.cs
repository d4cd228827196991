/*
 * Stores multi-valued HTTP headers with case-insensitive lookup. GetAll scans keys ignoring case
 * and, when none matches, inserts an empty list under the given name, so Get and Contains on an
 * absent name leave an empty entry behind. Write emits one line per value, so such empty entries
 * produce no output.
 */
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Linq;

namespace HTTP
{
	public class Headers
	{
		Dictionary<string, List<string>> headers = new Dictionary<string, List<string>>();
		
		public void Add(string name, string value)
		{
			GetAll(name).Add(value);
		}
		
		public string Get(string name)
		{
			var all = GetAll(name);
			
			if (all.Count == 0)
				return string.Empty;
			
			return all[0];
		}
		
		public bool Contains(string name)
		{
			List<string> headers = GetAll(name);
			
			if (headers.Count == 0)
				return false;
			
			return true;
		}
		
		public List<string> GetAll(string name)
		{
			foreach (var p in headers.Keys)
				if (string.Compare(name, p, true) == 0)
					return headers[p];
			
			List<string> headerValues = new List<string>();
			headers.Add(name, headerValues);
			
			return headerValues;
		}
		
		public void Set(string name, string value)
		{
			List<string> headers = GetAll(name);
			headers.Clear();
			headers.Add(value);
		}
		
		
		/// <summary>
		/// Matches the name case-sensitively, unlike GetAll, so "content-type" does not remove
		/// "Content-Type".
		/// </summary>
		public void Pop(string name)
		{
			if(headers.ContainsKey(name))
				headers.Remove(name);
		}
		
		
		/// <summary>
		/// Each value becomes an ASCII "Name: value" line followed by Request.EOL.
		/// </summary>
		public void Write(BinaryWriter stream)
		{
			foreach (var p in headers.Keys)
			{
				var all = headers[p];
				
				foreach (var val in all)
				{
					stream.Write(Encoding.ASCII.GetBytes(p + ": " + val));
					stream.Write(HTTP.Request.EOL);
				}
			}
		}
		
		public List<string> Keys
		{
			get { return headers.Keys.ToList(); }
		}
		
		public void Clear() { headers.Clear(); }
	}
}
