/*
 * Presents a native array of LinkInfo records as an ITrafficRequest without copying it. The
 * collection holds only a pointer and a count, and each index or enumeration step wraps the
 * address of one record in a TrafficLinkItem. Items read link fields, street data and TMC codes
 * straight from native memory, and SetSpeed writes back into the same record. The array must
 * therefore stay allocated and unmoved for as long as any item is in use.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Windows;
using Zennetia.SyraLor;
using Zennetia.SyraLor.Internal;
using Zennetia.SyraLor.Traffic;
using TimeZone = Zennetia.SyraLor.TimeZone;

namespace Support
{
	class TrafficLinkCollection : ITrafficRequest
	{
		/// <summary>
		/// Not owned: nothing in this class frees or copies the memory it points to.
		/// </summary>
		unsafe private LinkInfo* links;
		private int count;

		internal unsafe TrafficLinkCollection(LinkInfo* links, int count)
		{
			this.links = links;
			this.count = count;
		}

		#region ITrafficRequest Members

		public int Count
		{
			get { return count; }
		}

		public unsafe ITrafficItem this[int iLink]
		{
			get
			{
				// The check has to happen here because pointer indexing does no bounds checking of
				// its own.
				if (iLink < 0 || iLink >= count)
					throw new IndexOutOfRangeException();

				// Each access builds a new wrapper, so two reads of one index give distinct
				// objects over the same record.
				return new TrafficLinkItem(&links[iLink]);
			}
		}
		#endregion

		#region IEnumerable<ITrafficItem> Members

		public IEnumerator<ITrafficItem> GetEnumerator()
		{
			for (int i = 0; i < Count; i++)
			{
				var item = this[i];
				yield return item;
			}
		}

		#endregion

		#region IEnumerable Members

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		#endregion
	}

	class TrafficLinkItem : ITrafficItem
	{
		unsafe private LinkInfo* link;

		internal unsafe TrafficLinkItem(LinkInfo* link)
		{
			this.link = link;
		}

		#region ITrafficItem Members

		public unsafe Street Street
		{
			get { return GBMarshalHelper.QueryStreet(link->offset); }
		}

		public unsafe uint LinkNumber
		{
			get { return link->linkNo; }
		}

		public unsafe StreetLink StreetLink
		{
			get { return LocalStreetLink.GetStreetLink(link->offset, link->linkNo); }
		}

		public unsafe ulong LinkId
		{
			get { return link->linkId; }
		}

		// The link's TMC codes: the non-zero packed entries of its TMC table, in their text form.
		public unsafe string[] TMCs
		{
			get
			{
				var codes = new System.Collections.Generic.List<string>();
				// Reading stops at the first zero entry or after 16 entries; for example, entries
				// A, B, 0, C yield only A and B.
				for (int i = 0; i < 16 && link->tmcs[i] != 0; i++)
				{
					codes.Add(LinkIdToTMC.UnpackTMC(link->tmcs[i]));
				}
				return codes.ToArray();
			}
		}

		public string TMC
		{
			// The first code, or null when the link has none.
			get { string[] codes = TMCs; return codes.Length > 0 ? codes[0] : null; }
		}

		public unsafe TrafficDirectionType Direction
		{
			get { return link->direction; }
		}

		public unsafe DateTime Time
		{
			get
			{
				// The record stores Unix time, which is converted on every read.
				return TimeConverter.UnixTimeToDateTime(link->time);
			}
		}

		public unsafe TimeZone? TimeZone
		{
			get
			{
				// A zero pointer means no time zone; otherwise the pointed-to value is copied out.
				if (link->timeZonePtr != IntPtr.Zero)
					return *(TimeZone*)link->timeZonePtr.ToPointer();

				return null;
			}
		}


		public unsafe void SetSpeed(double speed, SpeedUnit units)
		{
			// The cast truncates toward zero, so a converted 37.9 is stored as 37.
			link->sourceTrafficSpeedMph = (int)MathUtil.ConvertUnits(speed, units, SpeedUnit.MilesPerHour);
		}
		#endregion
	}
}
