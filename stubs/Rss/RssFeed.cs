// Replacement for the RSS reading library (namespace Rss) that the RSS News (011) and Podcast (010)
// plugins call; no registry serves it. It holds only the members those plugins use: RssFeed.Read(url)
// downloads a feed through the process's web proxy (WebRequest.DefaultWebProxy, which
// InternetLibrary.SetupProxy sets through GlobalProxySelection) and parses RSS 0.9x/2.0 and RSS 1.0 (RDF):
// the channels with their lastBuildDate, and their items in document order with title, link,
// description, author (or dc:creator), pubDate (or dc:date) and enclosure url.
// An unknown or unreadable date is DateTime.MinValue; dates are given in local time.
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Net;
using System.Xml;

namespace Rss
{
	/// <summary>
	/// A feed: its channels.
	/// </summary>
	public class RssFeed
	{
		private RssChannelCollection channels = new RssChannelCollection();

		/// <summary>
		/// The channels of the feed, in document order.
		/// </summary>
		public RssChannelCollection Channels
		{
			get { return channels; }
		}

		/// <summary>
		/// Downloads the feed at Url through the default web proxy and parses it.
		/// </summary>
		public static RssFeed Read(string Url)
		{
			XmlDocument doc = new XmlDocument();
			WebRequest request = WebRequest.Create(Url);
			using (WebResponse response = request.GetResponse())
			using (Stream stream = response.GetResponseStream())
				doc.Load(stream);

			RssFeed feed = new RssFeed();
			XmlNodeList items = null;
			foreach (XmlNode node in doc.DocumentElement.ChildNodes)
			{
				if (node.LocalName != "channel")
					continue;
				RssChannel channel = new RssChannel();
				channel.LastBuildDate = ParseDate(Text(node, "lastBuildDate"));
				// RSS 2.0 has the items inside the channel; RSS 1.0 next to it.
				items = node.SelectNodes("*[local-name()='item']");
				if (items.Count == 0)
					items = doc.DocumentElement.SelectNodes("*[local-name()='item']");
				foreach (XmlNode itemNode in items)
					channel.Items.Add(ReadItem(itemNode));
				feed.Channels.Add(channel);
			}
			return feed;
		}

		private static RssItem ReadItem(XmlNode Node)
		{
			RssItem item = new RssItem();
			item.Title = Text(Node, "title");
			item.Description = Text(Node, "description");
			item.Author = Text(Node, "author");
			if (item.Author.Length == 0)
				item.Author = Text(Node, "creator");
			string pubDate = Text(Node, "pubDate");
			item.PubDate = ParseDate(pubDate.Length > 0 ? pubDate : Text(Node, "date"));
			string link = Text(Node, "link").Trim();
			if (link.Length > 0)
				item.Link = new Uri(link);
			foreach (XmlNode child in Node.ChildNodes)
				if (child.LocalName == "enclosure" && child.Attributes["url"] != null)
				{
					item.Enclosure = new RssEnclosure();
					item.Enclosure.Url = new Uri(child.Attributes["url"].Value.Trim());
				}
			return item;
		}

		private static string Text(XmlNode Node, string Name)
		{
			foreach (XmlNode child in Node.ChildNodes)
				if (child.LocalName == Name)
					return child.InnerText;
			return "";
		}

		/// <summary>
		/// Reads an RFC 822 date ("Tue, 10 Jun 2003 04:00:00 GMT", zone GMT/UT/Z, US zones or +hhmm)
		/// or an ISO 8601 date (dc:date); anything else is DateTime.MinValue.
		/// </summary>
		private static DateTime ParseDate(string Text)
		{
			string s = Text.Trim();
			if (s.Length == 0)
				return DateTime.MinValue;
			DateTime result;
			if (char.IsDigit(s[0]) && s.Length >= 10 && s[4] == '-')
			{
				if (DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out result))
					return result.ToLocalTime();
				return DateTime.MinValue;
			}
			int comma = s.IndexOf(',');
			if (comma >= 0)
				s = s.Substring(comma + 1).Trim();
			string[] parts = s.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length < 4)
				return DateTime.MinValue;
			string zone = parts.Length > 4 ? parts[4] : "GMT";
			int offset;
			switch (zone.ToUpper())
			{
				case "GMT": case "UT": case "UTC": case "Z": offset = 0; break;
				case "EDT": offset = -400; break;
				case "EST": case "CDT": offset = -500; break;
				case "CST": case "MDT": offset = -600; break;
				case "MST": case "PDT": offset = -700; break;
				case "PST": offset = -800; break;
				default:
					if (!int.TryParse(zone, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out offset))
						return DateTime.MinValue;
					break;
			}
			string time = parts[3].Length == 5 ? parts[3] + ":00" : parts[3];
			string year = parts[2].Length == 2 ? "20" + parts[2] : parts[2];
			if (!DateTime.TryParseExact(parts[0] + " " + parts[1] + " " + year + " " + time, new string[] { "d MMM yyyy HH:mm:ss" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out result))
				return DateTime.MinValue;
			result = result.AddHours(-(offset / 100)).AddMinutes(-(offset % 100));
			return DateTime.SpecifyKind(result, DateTimeKind.Utc).ToLocalTime();
		}
	}

	/// <summary>
	/// The channels of a feed.
	/// </summary>
	public class RssChannelCollection : Collection<RssChannel>
	{
	}

	/// <summary>
	/// The items of a channel.
	/// </summary>
	public class RssItemCollection : Collection<RssItem>
	{
	}

	/// <summary>
	/// A channel: its items and its build date.
	/// </summary>
	public class RssChannel
	{
		private RssItemCollection items = new RssItemCollection();

		/// <summary>
		/// The items, in document order.
		/// </summary>
		public RssItemCollection Items
		{
			get { return items; }
		}

		/// <summary>
		/// lastBuildDate; DateTime.MinValue when unknown.
		/// </summary>
		public DateTime LastBuildDate = DateTime.MinValue;
	}

	/// <summary>
	/// An item of a channel.
	/// </summary>
	public class RssItem
	{
		public string Title = "";
		public string Description = "";
		public string Author = "";
		public Uri Link;
		/// <summary>
		/// pubDate; DateTime.MinValue when unknown.
		/// </summary>
		public DateTime PubDate = DateTime.MinValue;
		/// <summary>
		/// The enclosure, or null when the item has none.
		/// </summary>
		public RssEnclosure Enclosure;
	}

	/// <summary>
	/// An item's enclosure (a podcast's audio file).
	/// </summary>
	public class RssEnclosure
	{
		public Uri Url;
	}
}
