/*
 * Picks random list elements and rolls pass/fail dice with Unity's Random, whose integer Range
 * excludes its upper bound.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Architecture
{
	public static class Randomizer
	{
		public static T GetRandomDifferent<T>(IList<T> list, T previous) where T : class
		{
			// Empty lists give null; a one-element list returns that element even if it equals
			// previous.
			if (list.Count <= 1)
			{
				return list.FirstOrDefault();
			}

			// On a class-constrained T, != compares references, so an equal but distinct object
			// still counts as different.
			var differentThanPrevious = list.Where(e => e != previous).ToList();
			return differentThanPrevious.ElementAt(Random.Range(0, differentThanPrevious.Count));
		}

		public static T GetRandom<T>(IList<T> list) where T : class
		{
			if (list.Count <= 1)
			{
				return list.FirstOrDefault();
			}

			return list.ElementAt(Random.Range(0, list.Count));
		}

		public static bool RollDicePass(int howMuch, int outOf)
		{
			// Rolls 1..outOf; howMuch 3 of 10 passes on 1–3, a 30% chance.
			return Random.Range(1, outOf + 1) <= howMuch;
		}

		public static bool RollD10Pass(int howMuch)
		{
			return Random.Range(1, 11) <= howMuch;
		}
	}
}
