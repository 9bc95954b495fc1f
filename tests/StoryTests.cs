using System;
using System.IO;
using System.Linq;
using LanleLia.Save;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
	// The story through the game's own code: the conversation, the stops and challenges, and the endings.
	// Frames of a twentieth of a second keep the level's long waits cheap.
	public class StoryTests : IDisposable
	{
		public StoryTests() { Host.FrameTime = 0.05f; }

		public void Dispose() { Host.FrameTime = 1f / 60f; }

		// Starts the level as the previous level (or the menu) hands it over; a debug build with the
		// dialogue debug (Shift+E: two seconds to pick) and the fastest text.
		static MissionManager Start(LOCATIONS location = LOCATIONS.Rome_l0, int scene = 1, int challenge = 1)
		{
			GameClass.textSpeed = 10;
			GameClass.textSize = 1;
			MissionManager mm = World.StartLevel(location, scene, challenge, debugBuild: true);
			World.Run(0.3f, "key LeftShift 0.2", "key E");
			return mm;
		}

		static string Flat(TMP_Text t) => t.text.Replace("\n", " ");

		static float MusicVolume()
		{
			FMODUnity.RuntimeManager.StudioSystem.getBus("bus:/MUSIC", out FMOD.Studio.Bus bus);
			bus.getVolume(out float v);
			return v;
		}

		[Fact]
		public void Conversation_OptionsPickedByCountdownAreSaidAndAnswered()
		{
			MissionManager mm = Start();
			dialogueSystem ds = mm.ds;
			// After the opening delay three different options are typed; only the selected (middle) one shows.
			World.Run(9.5f);
			DialogueOption[] options = { ds.optionTOP, ds.optionDEF, ds.optionBOT };
			Assert.Equal(3, options.Select(o => o.GetLinecode()).Where(c => !string.IsNullOrEmpty(c)).Distinct().Count());
			Assert.True(ds.optionDEF.textObject.enabled && !ds.optionTOP.textObject.enabled);
			Assert.Equal(18, ds.optionDEF.textObject.fontSize);
			// A line given again to the shown option replaces the one it holds.
			DialogueOption def = ds.optionDEF;
			def.UpdateLine(def.GetLinecode(), def.GetLine(), def.GetPriority());
			Assert.Equal(def.GetLine(), Flat(def.textObject));
			// Up selects the top option and restarts the countdown, whose bar shrinks.
			World.Run(0.2f, "key UpArrow");
			Assert.True(ds.optionTOP.textObject.enabled && !ds.optionDEF.textObject.enabled);
			float width = ds.selectionGFX.sizeDelta.x;
			World.Run(0.5f);
			Assert.True(ds.selectionGFX.sizeDelta.x < width);
			string said = ds.optionTOP.GetLine(), code = ds.optionTOP.GetLinecode();
			Assert.NotEqual("...", said);
			// The countdown ends: the driver says it, typed letter by letter, then a passenger answers.
			World.Run(1.6f);
			Assert.StartsWith(Flat(ds.dialogueLeft[0]), said);
			World.Run(4f);
			Assert.Equal(said, Flat(ds.dialogueLeft[1]));
			Assert.NotEqual("", ds.dialogueRight[0].text);
			// The answer's speaker shows in the passenger portrait, the type sounds played, the picked line's topic is set.
			Assert.StartsWith("Olga ", ds.expressionsManager.passengerPortrait.sprite.name);
			Assert.True(ds.typePlayerSound.PlayingEvent != null && ds.typeNPCSound.PlayingEvent != null);
			string topic = new System.Collections.Generic.Dictionary<string, string> { ["S1_10"] = "s1intro", ["S1_12"] = "s1rome", ["S1_14"] = "s1where", ["S1_20"] = "s1radio", ["S1_24"] = "s1light", ["S1_40"] = "s1aqueduct", ["S1_42"] = "s1harbour", ["S1_44"] = "s1castle" }[code];
			Assert.True(mm.tm.GetTopicValue(topic, false));
		}

		[Fact]
		public void Story_StopsParkLowerMusicSaveAndReleaseOnGo()
		{
			MissionManager mm = Start();
			RoadBlock stop = mm.stopBlocks.Single(b => b.stopTopic == "hitch1");
			float volume = MusicVolume();
			World.PlaceOnBlock(mm, stop.blockIndex - 2);
			World.Run(4.5f);
			Assert.Same(stop, mm.rg.playerCar.stoppedAtBlock);
			Assert.True(mm.tm.GetTopicValue("hitch1Stop", false));
			Assert.True(SaveMap.GetBool("hitch1", false));
			Assert.True(MusicVolume() < volume);
			// Whatever is picked (three silences at most), the hitchhiker's answer sets "hitch1Go".
			World.Run(20f);
			Assert.True(mm.tm.GetTopicValue("hitch1Go", false));
			Assert.Null(mm.rg.playerCar.stoppedAtBlock ? mm.rg.playerCar.stoppedAtBlock : null);
			Assert.False(stop.GetComponentInChildren<HitchHiker>(true).gameObject.activeSelf);
			Assert.Equal(volume, MusicVolume(), 3);

			// The bank (scene 4), with no landmark said before it: "That's the bank", the stop, then Angelo's
			// "Drive!" sets "bankGo" and releases the car.
			mm = Start(LOCATIONS.Civitavecchia_l1, 4, 6);
			stop = mm.stopBlocks.Single(b => b.stopTopic == "bank");
			World.PlaceOnBlock(mm, stop.blockIndex - 20);
			World.Run(43f);
			Assert.Equal("Drive! Drive now!", Flat(mm.ds.dialogueRight[0]));
			Assert.True(mm.tm.GetTopicValue("bankStop", false) && mm.tm.GetTopicValue("bankGo", false));
			Assert.Null(mm.rg.playerCar.stoppedAtBlock ? mm.rg.playerCar.stoppedAtBlock : null);
		}

		[Fact]
		public void Endings_RoadEndLoadsTheNextSceneAndTheLastPlaysTheEpilogue()
		{
			// Shift+B: the end of the main road from Rome; the cutscene's transition, sped up with accelerate.
			MissionManager mm = Start();
			World.Run(14f, "key LeftShift 0.2", "key B", "@3 button Accelerate 0.2", "@6 button Accelerate 0.2", "@9 button Accelerate 0.2");
			mm = UnityEngine.Object.FindObjectOfType<MissionManager>();
			Assert.Equal(LOCATIONS.Civitavecchia_l1, mm.rg.startLocation);
			Assert.True(MissionManager.selectedScene == 2 && MissionManager.challenge == 2
				|| MissionManager.selectedScene == 4 && MissionManager.challenge == 6 && SelectCar.selectedCar == (int)CARS.LotusEsprit);
			Assert.True(SaveMap.GetBool("reachedCivitavecchia", false));

			// From Piombino the road ends in Viareggio: the chosen ending's two pages, then the credits.
			mm = Start(LOCATIONS.Piombino_l3, 3, 4);
			mm.tm.SetTopicTo("endingA", true);
			mm.tm.SetTopicTo("endingP", true);
			World.Run(12f, "key LeftShift 0.2", "key B", "@3 button Accelerate 0.2", "@6 button Accelerate 0.2", "@9 button Accelerate 0.2");
			Assert.Equal(16, MissionManager.selectedEnding);
			World.Run(6f);
			Assert.Equal(LanleLia.Text.TextManager.GetInstance().GetText("ENDING_P1"), mm.epilogueText.text);
			World.Run(3f, "button Accelerate 0.2");
			World.Run(6f);
			Assert.Equal(LanleLia.Text.TextManager.GetInstance().GetText("ENDING_P2"), mm.epilogueText.text);
			World.Run(3f, "button Accelerate 0.2");
			World.Run(2.5f);
			Assert.Equal("CREDITS", SceneManager.GetActiveScene().name);
			Assert.True(Credits.showCredits && !TitleSequenceManager.showTitles);
		}

		[Fact]
		public void Endings_TutorialEndsAtTheDiscoSavesAndShowsTheTitles()
		{
			string folder = World.NewSaveFolder();
			MissionManager.nextLevel = true;
			MissionManager.startLocation = LOCATIONS.Rome_l0;
			MissionManager.selectedScene = 7;
			World.Start("LEVEL", folder);
			MissionManager mm = UnityEngine.Object.FindObjectOfType<MissionManager>();
			Assert.True(mm.ds.tutorial && MissionManager.challenge == 0 && PaletteManager.isNightTime);
			World.PlaceOnBlock(mm, mm.stopBlocks.Single(b => b.stopTopic == "disco").blockIndex - 2);
			World.Run(11f, "button Accelerate 11");
			Assert.Equal("CREDITS", SceneManager.GetActiveScene().name);
			Assert.True(TitleSequenceManager.showTitles && !Credits.showCredits);
			Assert.Equal(1, MissionManager.selectedScene);
			Assert.True(SaveMap.GetBool("tutorialPlayed", false));
			Assert.NotEmpty(Directory.GetFiles(folder, "*", SearchOption.AllDirectories));
		}
	

		[Fact]
		public void Challenges_JudgedAsTheRulesSayAndAWinSetsItsTopicAtTheEnding()
		{
			MissionManager mm = Start(LOCATIONS.Civitavecchia_l1, 2, 2);
			Assert.False(mm.EvaluateChallenge((int)CHALLENGES.C1_Dialogue));
			// Few enough collisions.
			mm.collisionsCounter = mm.collisionsChallenge.maxCollisions;
			Assert.True(mm.EvaluateChallenge((int)CHALLENGES.C2_AvoidAccidents));
			mm.collisionsCounter++;
			Assert.False(mm.EvaluateChallenge((int)CHALLENGES.C2_AvoidAccidents));
			// Ahead of the rival, on the main road.
			mm.onBranch = false;
			mm.duelChallenge.rival.currentRBIndex = mm.currentRBIndex + 3;
			Assert.False(mm.EvaluateChallenge((int)CHALLENGES.C3_RaceDuel));
			mm.duelChallenge.rival.currentRBIndex = mm.currentRBIndex;
			Assert.True(mm.EvaluateChallenge((int)CHALLENGES.C3_RaceDuel));
			// Within the time.
			mm.timeTrialChallenge.elapsedTime = mm.timeTrialChallenge.maxTime - 1;
			Assert.True(mm.EvaluateChallenge((int)CHALLENGES.C4_TimeTrial));
			mm.timeTrialChallenge.elapsedTime = mm.timeTrialChallenge.maxTime + 1;
			Assert.False(mm.EvaluateChallenge((int)CHALLENGES.C4_TimeTrial));
			// The street race: the first car through the finish decides; a rival first loses it.
			CheckRaceEnd finish = mm.raceChallenge.raceEnd.GetComponent<CheckRaceEnd>();
			mm.raceChallenge.checkRaceEnd = finish;
			Assert.True(mm.EvaluateChallenge((int)CHALLENGES.C8_BigRace));
			mm.raceChallenge.racers[0].gameObject.SetActive(true);
			finish.OnTriggerEnter(mm.raceChallenge.racers[0].gameObject.AddComponent<BoxCollider>());
			finish.OnTriggerEnter(mm.rg.playerCar.gameObject.AddComponent<BoxCollider>());
			Assert.True(finish.raceFinished && !finish.playerWon);
			Assert.False(mm.EvaluateChallenge((int)CHALLENGES.C8_BigRace));

			// A clean drive to the road's end (Shift+B) completes challenge 2.
			mm = Start(LOCATIONS.Civitavecchia_l1, 2, 2);
			World.Run(0.5f, "key LeftShift 0.2", "key B");
			Assert.True(mm.endingDone && mm.tm.GetTopicValue("challenge2Complete", false) && mm.tm.GetTopicValue("S2", false));
		}
	}
}
