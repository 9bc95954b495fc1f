using UnityEngine;
using Xunit;

namespace Tests
{
	// The encyclopedia look-up through the example's test screen, against the local stand-in of the server.
	public class WikiTests
	{
		const string RomeIntro = "Rome is the capital city of Italy, on the Tiber.\n"
			+ "Its old town holds ruins, churches and squares from nearly three thousand years.";

		// The example's log: the one label the screen draws.
		static string Log => Assert.Single(GUI.Labels);

		static string Look(params string[] events)
		{
			World.Run(0.1f, "gui clear log");
			World.Run(0.1f, events);
			return Log;
		}

		[Fact]
		public void LookUpLogsIntroFirstParagraphSectionOtherLanguageOrNoData()
		{
			World.Start("WIKI");
			Assert.Equal("\n\nSearching for \"Rome\" in en locale :\n\n" + RomeIntro, Look("type Rome", "gui load data"));
			Assert.EndsWith(":\n\nRome is the capital city of Italy, on the Tiber.", Look("gui load first paragraph"));
			// The title's section: its text on (later sections follow), not the intro.
			string section = Look("type Rome#Early_history", "gui load data");
			Assert.Contains(":\n\nRome grew from a cluster of hill villages into the seat of an empire.\n", section);
			Assert.DoesNotContain("capital", section);
			Assert.EndsWith(":\n\nwiki_parse_no_data_error", Look("type Atlantis", "gui load data"));
			// The locale button: "Rome" in Italian is the other spelling of "Roma".
			Assert.Equal("\n\nSearching for \"Rome\" in it locale :\n\nRoma è la capitale d'Italia, sul Tevere.",
				Look("type Rome", "gui en", "gui load first paragraph"));
			// A second click in the same pass finds the loader busy: one header, one answer.
			Assert.Equal("\n\nSearching for \"Roma\" in it locale :\n\nRoma è la capitale d'Italia, sul Tevere.\n"
				+ "Il centro storico conserva rovine, chiese e piazze di quasi tremila anni.",
				Look("type Roma", "gui load data", "gui load first paragraph"));
			World.Run(0.1f, "gui clear log");
			Assert.Equal("", Log);
		}
	}
}
