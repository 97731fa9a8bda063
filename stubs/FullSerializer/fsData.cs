// Stand-in for FullSerializer (FullSerializer.fsData): one node of a JSON tree.
using System;
using System.Collections.Generic;

namespace FullSerializer
{
	public sealed class fsData
	{
		private readonly object value;

		public fsData()
		{
		}

		public fsData(bool boolean)
		{
			value = boolean;
		}

		public fsData(double f)
		{
			value = f;
		}

		public fsData(long i)
		{
			value = i;
		}

		public fsData(string str)
		{
			value = str;
		}

		public fsData(List<fsData> list)
		{
			value = list;
		}

		public fsData(Dictionary<string, fsData> dict)
		{
			value = dict;
		}

		public bool IsNull
		{
			get { return value == null; }
		}

		public bool IsBool
		{
			get { return value is bool; }
		}

		public bool IsDouble
		{
			get { return value is double; }
		}

		public bool IsInt64
		{
			get { return value is long; }
		}

		public bool IsString
		{
			get { return value is string; }
		}

		public bool IsList
		{
			get { return value is List<fsData>; }
		}

		public bool IsDictionary
		{
			get { return value is Dictionary<string, fsData>; }
		}

		public bool AsBool
		{
			get { return Cast<bool>(); }
		}

		public double AsDouble
		{
			get { return Cast<double>(); }
		}

		public long AsInt64
		{
			get { return Cast<long>(); }
		}

		public string AsString
		{
			get { return Cast<string>(); }
		}

		public List<fsData> AsList
		{
			get { return Cast<List<fsData>>(); }
		}

		public Dictionary<string, fsData> AsDictionary
		{
			get { return Cast<Dictionary<string, fsData>>(); }
		}

		private T Cast<T>()
		{
			if (value is T)
			{
				return (T)value;
			}
			throw new InvalidCastException("Unable to cast <" + this + "> to " + typeof(T).Name);
		}

		public override string ToString()
		{
			return fsJsonPrinter.CompressedJson(this);
		}
	}
}
