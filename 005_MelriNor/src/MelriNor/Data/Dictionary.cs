/*
 * Two string-keyed dictionaries with changed lookups: the first returns null for a missing key
 * instead of throwing, and the second lowercases keys (invariant culture) in every member it
 * redeclares, so "Name" and "NAME" reach the same entry.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace MelriNor.Data
{
	[Serializable]
	public class Dictionary : Dictionary<string, string>
	{
		protected Dictionary(
			SerializationInfo info, 
			StreamingContext context )
			: base( info, context ) { }
		public Dictionary() : base() { }
		
		
		/// <summary>
		/// Declared with new, not override, so calls through a Dictionary&lt;string,string&gt;
		/// reference still use the base indexer and throw on a missing key.
		/// </summary>
		new public string this[string key]
		{

			get
			{
				if( ContainsKey( key ) )
					return base[key];
				else
					return null;
			}

			set
			{
				base[key] = value;
			}
		}
		
		
	}
	
	[Serializable]
	public class CaseInsensitiveDictionary<T> : Dictionary<string, T>
	{
		
		protected CaseInsensitiveDictionary(
			SerializationInfo info, 
			StreamingContext context )
			: base( info, context ) { }
		public CaseInsensitiveDictionary() : base() { }
		
		new public T this[string key]
		{

			get
			{
				if( base.ContainsKey( key.ToLowerInvariant() ) )
					return base[key.ToLowerInvariant()];
				else
					return default(T);
			}

			set
			{
				// Set replaces an existing value, while Add throws if the lowercased key is
				// already present.
				base[key.ToLowerInvariant()] = value;
			}
		}
		
		new public void Add( string key, T value )
		{
			base.Add( key.ToLowerInvariant(), value );
		}
		
		new public bool ContainsKey( string key )
		{
			return base.ContainsKey( key.ToLowerInvariant() );
		}
		
		new public bool Remove( string key )
		{
			return base.Remove( key.ToLowerInvariant() );
		}

		new public bool TryGetValue( string key, out T value )
		{
			return base.TryGetValue( key.ToLowerInvariant(), out value );
		}
	}
}
