/*
 * Extends a list of three-item tuples with an Add overload that builds each tuple from three
 * separate values.
 */
using System;
using System.Collections.Generic;

namespace myPortalSmartAddin.Contacts
{
	public class TupleList<T1, T2, T3> : List<Tuple<T1, T2, T3>>
	{
		public void Add(T1 item, T2 item2, T3 item3)
		{
			Add(new Tuple<T1, T2, T3>(item, item2, item3));
		}
	}
}
