/*
 * Only the first car to enter the trigger ends the race. playerWon is then true unless that car is
 * AI-driven.
 */
using UnityEngine;

[System.Serializable]
public class CheckRaceEnd : MonoBehaviour {

	public bool raceFinished = false;
	public bool playerWon = false;

	public virtual void OnTriggerEnter(Collider other)
	{
		if(!raceFinished)
		{
			car _player = (car) other.gameObject.GetComponentInParent(typeof(car));
		
			if(_player)
			{
				raceFinished = true;
				playerWon = !_player.aiCar;
			}
		}
	}

}
