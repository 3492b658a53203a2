/*
 * Pluggable search callbacks over Hex nodes: a goal estimate, a neighbour listing and a step cost.
 */
using UnityEngine;
using System.Collections.Generic;

	public delegate int Heuristic(Hex node, Hex goal);
	public delegate IEnumerable<Hex> Neighbours(Hex node);
	public delegate int EdgeCost(Hex n0, Hex n1);
