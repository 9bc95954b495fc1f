using System;
using System.Collections;
using System.Collections.Generic;
using LanleLia.Save;
using UnityEngine;

// The menu's car picker: shows the chosen car on displayCar (a car with trafficCar and
// selectingCar set) and steps through the available cars: those the save holds as "unlocked",
// and the default car 2 always.
public class SelectCar : MonoBehaviour
{
	// A CARS value, -1 when none was chosen.
	public static int selectedCar = -1;

	public static int colorIndex;

	public car displayCar;

	// How far the display car slides out and in when the selection changes.
	public float slideDistance = 3f;

	// The picker takes input only while active.
	public bool active;

	private List<int> cars = new List<int>();

	private bool changing;

	public virtual void Awake()
	{
		GenerateCars();
	}

	public virtual void GenerateCars()
	{
		cars.Clear();
		for (int i = 0; i <= (int)CARS.Police; i++)
		{
			if (i == (int)CARS.Citroen2cv || SaveMap.GetString(Enum.GetName(typeof(CARS), i), "locked") == "unlocked")
			{
				cars.Add(i);
			}
		}
	}

	public virtual void SetSelecterCar(int carIndex)
	{
		selectedCar = cars.Contains(carIndex) ? carIndex : (int)CARS.Citroen2cv;
		colorIndex = 0;
		ShowCar();
	}

	public virtual bool CanChangeSelection(int increment)
	{
		int index = cars.IndexOf(selectedCar) + increment;
		return active && !changing && index >= 0 && index < cars.Count;
	}

	public virtual IEnumerator ChangeSelection(int increment, GameObject tutorialPanel)
	{
		changing = true;
		tutorialPanel.SetActive(false);
		Transform body = displayCar.transform;
		Vector3 home = body.localPosition;
		Vector3 side = body.localRotation * Vector3.right * slideDistance * increment;
		// Half a second out on the side of the move, then the next car comes in from the other side.
		for (float t = 0f; t < 0.5f; t += Time.deltaTime)
		{
			body.localPosition = Vector3.Lerp(home, home - side, t / 0.5f);
			yield return null;
		}
		selectedCar = cars[Mathf.Clamp(cars.IndexOf(selectedCar) + increment, 0, cars.Count - 1)];
		colorIndex = 0;
		ShowCar();
		for (float t = 0f; t < 0.5f; t += Time.deltaTime)
		{
			body.localPosition = Vector3.Lerp(home + side, home, t / 0.5f);
			yield return null;
		}
		body.localPosition = home;
		changing = false;
	}

	public virtual void ChangeColor()
	{
		if (!active)
		{
			return;
		}
		CARPROPERTIES properties = Array.Find(displayCar.carsProperties, p => p.carName == (CARS)selectedCar);
		int count = (properties != null && properties.carColors != null) ? properties.carColors.Length : 0;
		if (count > 0)
		{
			colorIndex = (colorIndex + 1) % count;
			displayCar.SetColor(colorIndex);
		}
	}

	private void ShowCar()
	{
		displayCar.selectedCar = (CARS)selectedCar;
		displayCar.CarSetup();
	}
}
