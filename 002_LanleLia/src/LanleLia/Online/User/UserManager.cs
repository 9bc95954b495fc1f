/*
 * SaveManager fetches this component from the same GameObject; its Start has no body.
 */
using UnityEngine;

using LanleLia.Save;

namespace LanleLia.Online.User
{
	public class UserManager : MonoBehaviour
	{
		protected void Start()
		{
		}
	}
}
