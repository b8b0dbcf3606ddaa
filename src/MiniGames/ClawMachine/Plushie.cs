/*
 * Serializable record of a plushie's name, object and offset.
 */
using UnityEngine;
using MiniGames.ClawMachine;

namespace MiniGames.ClawMachine
{
	[System.Serializable]
	public class Plushie 
	{
		public string name;
		public GameObject obj;
		public Vector3 offset;
	}
}
