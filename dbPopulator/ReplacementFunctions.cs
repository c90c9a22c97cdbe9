/*
 * Produces the random or counted text that a data file's placeholders ask for. Each public method
 * returns one string, and all calls on an instance share the sample word arrays, one Random and a
 * running counter. Integer arguments arrive as strings and are parsed with the current culture, so
 * text that isn't a number throws FormatException. owneridreplace and organizationidreplace copy
 * the DbPopulator's ids, which hold no caller until Populate's WhoAmI call has set them.
 */
using System;
using System.Globalization;
using System.Text;

namespace dbPopulator
{
	/// <summary>
	/// The functions that a template's replace(...) and repfiltered(...) text names; RFData calls them by
	/// name, with every argument as a string.
	/// </summary>
	public class ReplacementFunctions
	{
		private static string[] m_firstNames = { "Anna", "Ben", "Carla", "David", "Eva", "Frank", "Grace", "Henry" };
		private static string[] m_lastNames = { "Adams", "Baker", "Clark", "Davis", "Evans", "Fisher", "Garcia", "Hughes" };
		private static string[] m_words = { "blue", "river", "north", "summit", "green", "harbor", "stone", "bright", "market", "field" };
		private static string[] m_jobTitles = { "Sales Manager", "Buyer", "Accountant", "Engineer", "Director" };
		private static string[] m_subjects = { "Follow up", "Product demo", "Price question", "Contract renewal", "Service request" };
		private static string[] m_streets = { "Main", "Oak", "Pine", "Maple", "Cedar" };
		private static string[] m_cities = { "Seattle", "Portland", "Denver", "Austin", "Boston" };
		private static string[] m_states = { "WA", "OR", "CO", "TX", "MA" };
		private static string[] m_countries = { "United States", "Canada", "Mexico" };

		private Random m_random = new Random();
		private DbPopulator m_dbPopulator;
		/// <summary>
		/// Counter behind getnextnumber: it starts at 0, so the first call gives "1" and the second
		/// "2". It is never reset, and every template of a run shares it.
		/// </summary>
		private int m_nextNumber;

		public ReplacementFunctions(DbPopulator dbPopulator)
		{
			m_dbPopulator = dbPopulator;
		}

		private string Pick(string[] list)
		{
			// Next(n) returns 0 to n-1, so every entry can be chosen; an empty array would throw
			// IndexOutOfRangeException.
			return list[m_random.Next(list.Length)];
		}

		private string PickWord()
		{
			string word = Pick(m_words);
			// Only the first letter is raised, so "river" becomes "River".
			return Char.ToUpper(word[0]) + word.Substring(1);
		}

		public string randomname() { return PickWord() + " " + PickWord() + " Inc."; }
		public string randomfirstname() { return Pick(m_firstNames); }
		public string randomlastname() { return Pick(m_lastNames); }
		public string randomjobtitle() { return Pick(m_jobTitles); }
		/// <summary>
		/// Area code 200 to 999 and a line number padded to four digits: draws of 425 and 42 give
		/// "425-555-0042".
		/// </summary>
		public string randomphone() { return String.Format("{0}-555-{1:0000}", m_random.Next(200, 1000), m_random.Next(10000)); }
		public string randomurl() { return "http://www." + Pick(m_words) + Pick(m_words) + ".com"; }
		public string randomemail() { return (Pick(m_firstNames) + "." + Pick(m_lastNames) + "@" + Pick(m_words) + ".com").ToLower(); }
		public string randomnumber() { return randomnumber("1", "1000"); }
		/// <summary>
		/// Adding 1 makes max inclusive, because Next excludes its upper bound: ("1","1000") gives
		/// 1 to 1000. A min above max throws ArgumentOutOfRangeException.
		/// </summary>
		public string randomnumber(string min, string max) { return m_random.Next(Int32.Parse(min), Int32.Parse(max) + 1).ToString(); }
		public string randomdescription() { return randomdescription("3"); }
		public string randomsubject() { return Pick(m_subjects); }
		public string randomaddressline1() { return m_random.Next(1, 10000) + " " + Pick(m_streets) + " Street"; }
		public string randomcity() { return Pick(m_cities); }
		public string randomstate() { return Pick(m_states); }
		public string randomcountry() { return Pick(m_countries); }
		/// <summary>
		/// The year comes from the local clock at the time of the call.
		/// </summary>
		public string randomcampaign() { return PickWord() + " Campaign " + DateTime.Now.Year; }
		public string randomdiscountlist() { return PickWord() + " Discount List"; }
		/// <summary>
		/// The pre-increment makes numbering start at 1.
		/// </summary>
		public string getnextnumber() { return (++m_nextNumber).ToString(); }
		public string owneridreplace() { return m_dbPopulator.UserId.ToString(); }
		public string organizationidreplace() { return m_dbPopulator.OrganizationId.ToString(); }

		/// <summary>
		/// sentences of five to ten words
		/// </summary>
		public string randomdescription(string sentences)
		{
			StringBuilder text = new StringBuilder();
			// The count is parsed on every pass; "0" or a negative count gives an empty string.
			for (int i = 0; i < Int32.Parse(sentences); i++)
			{
				text.Append(PickWord());
				// Next(4, 10) adds 4 to 9 words after the capitalized first one, so a sentence has
				// 5 to 10 words.
				for (int words = m_random.Next(4, 10); words > 0; words--)
				{
					text.Append(" ").Append(Pick(m_words));
				}
				text.Append(". ");
			}
			// Trim drops the space after the last period.
			return text.ToString().Trim();
		}

		/// <summary>
		/// paragraphs of three sentences
		/// </summary>
		public string randomtext(string paragraphs)
		{
			string[] text = new string[Int32.Parse(paragraphs)];
			for (int i = 0; i < text.Length; i++)
			{
				text[i] = randomdescription("3");
			}
			// Paragraphs are separated by CRLF, with none after the last. "2" gives two paragraphs
			// of three sentences; a negative count throws OverflowException when the array is
			// created.
			return String.Join("\r\n", text);
		}

		/// <summary>
		/// eight lowercase letters
		/// </summary>
		public string randomstring()
		{
			char[] letters = new char[8];
			for (int i = 0; i < letters.Length; i++)
			{
				// Next(26) gives 0 to 25, which added to 'a' covers 'a' through 'z'.
				letters[i] = (char)('a' + m_random.Next(26));
			}
			return new string(letters);
		}

		/// <summary>
		/// a working hour within the next thirty days
		/// </summary>
		public string randomtime()
		{
			// Adds 1 to 30 days and 8 to 17 hours to today's midnight, so minutes are always zero.
			// Draws of 3 and 9 give 09:00 three days on, formatted sortable ("s") with no zone.
			return DateTime.Today.AddDays(m_random.Next(1, 31)).AddHours(m_random.Next(8, 18)).ToString("s");
		}

		/// <summary>
		/// a time between now and the given number of days from now (negative: in the past)
		/// </summary>
		public string randomdate(string days)
		{
			// NextDouble lies in [0, 1), so "30" gives up to 30 days ahead and "-7" up to a week
			// back. The argument is parsed with the invariant culture, unlike the integer ones, so
			// "1.5" reads the same everywhere.
			return DateTime.Now.AddDays(Double.Parse(days, CultureInfo.InvariantCulture) * m_random.NextDouble()).ToString("s");
		}
	}
}
