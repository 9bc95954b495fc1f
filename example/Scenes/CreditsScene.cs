// The CREDITS scene: the objects its scripts look up by name or are wired to. The title sequence
// (after the tutorial) and the end credits (after an epilogue) share the scene; each object turns
// itself off unless the game set its static flag before loading the scene.
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using Make = Example.Build;

namespace Example
{
	public static class CreditsScene
	{
		public const string Name = "CREDITS";

		// The game's characters in the title sequence, one per title key TITLE_1..TITLE_10 in the role the dialogue
		// gives them (the driver, her passenger, an old friend, a stranger, the racer, the brother, then hitchhikers);
		// TITLE_11 is the logo.
		static readonly string[] CharacterNames =
		{
			nameof(CHARACTERS.Lella), nameof(CHARACTERS.Olga), nameof(CHARACTERS.Angelo), nameof(CHARACTERS.Loic), nameof(CHARACTERS.Valerio),
			nameof(CHARACTERS.Edoardo), nameof(CHARACTERS.Hippie), nameof(CHARACTERS.Duccio), nameof(CHARACTERS.Lorenza), nameof(CHARACTERS.Jacky), ""
		};

		public static void Build()
		{
			// Kept from earlier scenes (DontDestroy); made here only when the scene is started on its own.
			if (GameObject.Find("LanleLiaManager") == null)
				Make.LanleLiaManager();
			Make.Obj("Main Camera", null, typeof(Camera));
			TitleSequence();
			EndCredits();
		}

		static void TitleSequence()
		{
			var root = Make.Obj("TitleSequenceManager");
			var titles = root.AddComponent<TitleSequenceManager>();
			titles.openingTheme = Make.Emitter("OpeningTheme", root.transform, "event:/Music/opening_theme");

			var character = Make.Obj("TitleCharacter", null, typeof(MeshRenderer), typeof(titleSeqAnimation));
			character.GetComponent<MeshRenderer>().sharedMaterial = Make.Material("TitleCharacter");
			titles.character = Host.Prefab(character);

			var fade = Make.Obj("Fade", root.transform, typeof(MeshRenderer), typeof(FadeInOut));
			fade.GetComponent<MeshRenderer>().sharedMaterial = Make.Material("Fade", Color.black);
			titles.fadeOut = fade.GetComponent<FadeInOut>();
			fade.GetComponent<FadeInOut>().fadePlane = fade.GetComponent<MeshRenderer>();

			var bg = Make.Obj("Background", root.transform, typeof(MeshRenderer));
			bg.GetComponent<MeshRenderer>().sharedMaterial = Make.Material("Background");
			titles.BG = bg.GetComponent<MeshRenderer>();

			titles.charsProperties = new CHARPROPERTIES[CharacterNames.Length];
			titles.BGS = new Texture2D[CharacterNames.Length];
			for (int i = 0; i < CharacterNames.Length; i++)
			{
				string id = i < 10 ? "char" + (i + 1) : "logo";
				titles.charsProperties[i] = new CHARPROPERTIES
				{
					titString = "TITLE_" + (i + 1),
					titName = CharacterNames[i],
					maskTexture = Make.Texture(id + "_mask"),
					occlTexture = Make.Texture(id + "_occlusion"),
					emisTexture = Make.Texture(id + "_emission"),
					BGTexture = Make.Texture(id + "_background"),
				};
				titles.BGS[i] = Make.Texture("bg" + (i + 1));
			}

			var canvas = Make.Ui("Canvas", root.transform, typeof(Canvas));
			titles.openingCreditsText = FontText("OpeningCreditsText", canvas.transform);
		}

		static void EndCredits()
		{
			var root = Make.Ui("Credits", null, typeof(Canvas), typeof(Credits));
			var credits = root.GetComponent<Credits>();
			credits.endingText = FontText("EndingText", root.transform);
			credits.Background_hintLabel = FontText("Background_hintLabel", root.transform);
			credits.canvasCredits = Make.Ui("CanvasCredits", root.transform).GetComponent<RectTransform>();
			credits.creditsText = FontText("CreditsText", credits.canvasCredits);
			credits.multiplatformInputModule = Make.Obj("EventSystem", null, typeof(EventSystem), typeof(MultiplatformInputModule)).GetComponent<MultiplatformInputModule>();

			var achievements = Make.Ui("Achievements", root.transform);
			credits.achievementsObj = new GameObject[25];
			for (int i = 0; i < 25; i++)
				credits.achievementsObj[i] = Make.Image("Achievement" + i, achievements.transform).gameObject;

			var card = Make.Obj("CardBackground", root.transform, typeof(MeshRenderer));
			card.transform.localScale = new Vector3(160, 90, 1);
			card.GetComponent<MeshRenderer>().sharedMaterial = Make.Material("Card");
			credits.BGgfx = card.GetComponent<MeshRenderer>();
			credits.cards = new Texture2D[10];
			for (int i = 0; i < credits.cards.Length; i++)
				credits.cards[i] = Make.Texture("card" + (i + 1));

			credits.creditsTheme = Make.Emitter("CreditsTheme", root.transform, "event:/Music/credits_theme");
		}

		// The font the special-font languages switch to.
		static readonly TMP_FontAsset Arial = new TMP_FontAsset { name = "Arial" };

		static TextMeshProUGUI FontText(string name, Transform parent)
		{
			var text = Make.Text(name, parent);
			text.gameObject.AddComponent<ChangeFont>().fontArial = Arial;
			return text;
		}
	}
}
