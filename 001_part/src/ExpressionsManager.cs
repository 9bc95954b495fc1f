using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// The two dialogue portraits: the driver (left, the player's lines) and the passenger (right, the
/// comments). Each character's expression sprites come from charactersExpressions; an expression
/// that is not found shows the character's first one.
/// </summary>
[System.Serializable]
public class ExpressionsManager : MonoBehaviour
{
	public Image driverPortrait;
	public Image passengerPortrait;
	public CHARACTERSEXPRESSIONS[] charactersExpressions;
	public CHARACTERS driver = CHARACTERS.Lella;

	// Seconds of every portrait move, and how far the passenger slides down to leave the screen.
	public float moveTime = 0.5f;
	public float exitDistance = 400f;

	string passenger = "";
	bool cutscene;
	bool passengerOut;
	Vector3 driverHome;
	Vector3 passengerHome;
	int moveCount;

	public virtual void Awake()
	{
		driverHome = driverPortrait.transform.localPosition;
		passengerHome = passengerPortrait.transform.localPosition;
	}

	/// <summary>
	/// Shows this character, with its first expression, in the passenger portrait.
	/// </summary>
	public virtual void ChangeCharacter(string name)
	{
		if (name != null)
		{
			passenger = name;
		}
		ChangeExpression(null, true);
	}

	public virtual IEnumerator ChangeCharacter(string name, string expression)
	{
		ChangeCharacter(name);
		ChangeExpression(expression, true);
		yield break;
	}

	/// <summary>
	/// Sets the expression of the passenger (true) or of the driver (false); null resets it to the
	/// character's first expression.
	/// </summary>
	public virtual void ChangeExpression(string expression, bool isPassenger)
	{
		Sprite sprite = GetSprite(isPassenger ? passenger : driver.ToString(), expression);
		if (sprite != null)
		{
			(isPassenger ? passengerPortrait : driverPortrait).sprite = sprite;
		}
	}

	public virtual void ChangeExpression(bool isPassenger)
	{
		ChangeExpression(null, isPassenger);
	}

	Sprite GetSprite(string character, string expression)
	{
		foreach (CHARACTERSEXPRESSIONS entry in charactersExpressions)
		{
			if (entry.character.ToString() == character && entry.expressions.Length > 0)
			{
				foreach (EXPRESSIONS exp in entry.expressions)
				{
					if (exp.expressionName == expression)
					{
						return exp.expressionTexture;
					}
				}
				return entry.expressions[0].expressionTexture;
			}
		}
		return null;
	}

	public virtual IEnumerator SpriteExit()
	{
		passengerOut = true;
		return MovePortraits();
	}

	public virtual IEnumerator SpriteEnter()
	{
		passengerOut = false;
		return MovePortraits();
	}

	/// <summary>
	/// The cutscene layout mirrors the portraits across the screen, as the dialogue boxes are.
	/// </summary>
	public virtual IEnumerator AnimateCutscene(bool isCutscene)
	{
		cutscene = isCutscene;
		return MovePortraits();
	}

	Vector3 Place(Vector3 home, bool outside)
	{
		if (cutscene)
		{
			home.x = -home.x;
		}
		if (outside)
		{
			home.y -= exitDistance;
		}
		return home;
	}

	// Moves both portraits from where they are to their places in the current layout. A newer move
	// takes over from an older one, which then stops.
	IEnumerator MovePortraits()
	{
		int move = ++moveCount;
		Vector3 driverFrom = driverPortrait.transform.localPosition;
		Vector3 passengerFrom = passengerPortrait.transform.localPosition;
		for (float t = 0f; t < moveTime && move == moveCount; t += Time.deltaTime)
		{
			driverPortrait.transform.localPosition = Vector3.Lerp(driverFrom, Place(driverHome, false), t / moveTime);
			passengerPortrait.transform.localPosition = Vector3.Lerp(passengerFrom, Place(passengerHome, passengerOut), t / moveTime);
			yield return null;
		}
		if (move == moveCount)
		{
			driverPortrait.transform.localPosition = Place(driverHome, false);
			passengerPortrait.transform.localPosition = Place(passengerHome, passengerOut);
		}
	}
}
