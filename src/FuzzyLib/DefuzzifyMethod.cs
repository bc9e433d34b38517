/*
 * Lists the two defuzzify methods, MAX_AV and CENTROID, as an enum.
 */
using UnityEngine;

namespace FuzzyLib
{
	public enum DefuzzifyMethod { MAX_AV, CENTROID }
}
