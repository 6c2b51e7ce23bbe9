/*
 * Finds a path between two graph nodes with A*. GetPath keeps an open list sorted by f score (cost
 * so far plus estimate to goal) through OpenSorter, expands the front node each pass, and records
 * each node's best predecessor in came_from. ReconstructPath then walks those predecessors back
 * from the goal. The lists and dictionaries are instance fields cleared at the start of every
 * call, so one AStar object cannot run two searches at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Orders nodes by the shared f score dictionary it was given, so sorting puts the lowest f first;
/// if either node is null the pair compares as equal.
/// </summary>
class OpenSorter : IComparer<AStarNode> {
	Dictionary<AStarNode, float> f_score;

	public OpenSorter(Dictionary<AStarNode, float> f) {
		f_score = f;
	}

	public int Compare(AStarNode x, AStarNode y) {
		int result = 0;
		if (x != null && y != null) {
			result = f_score[x].CompareTo(f_score[y]);
		}
		return result;
	}
}

public class AStar {
	List<AStarNode> closed;
	List<AStarNode> open;
	Dictionary<AStarNode, AStarNode> came_from;
	Dictionary<AStarNode, float> g_score;
	Dictionary<AStarNode, float> h_score;
	Dictionary<AStarNode, float> f_score;

	public AStar() {
		closed = new List<AStarNode>();
		open = new List<AStarNode>();
		came_from = new Dictionary<AStarNode, AStarNode>();
		g_score = new Dictionary<AStarNode, float>();
		h_score = new Dictionary<AStarNode, float>();
		f_score = new Dictionary<AStarNode, float>();
	}

	/// <summary>
	/// Returns the nodes from start to goal inclusive, or null when either end is null or the open
	/// list empties before the goal is reached.
	/// </summary>
	public List<AStarNode> GetPath(AStarNode start, AStarNode goal, AStarTraveller traveller) {
		if (start == null || goal == null)
			return null;
		closed.Clear();
		open.Clear();
		open.Add(start);
		came_from.Clear();
		
		g_score.Clear();
		g_score.Add(start, 0);
		
		h_score.Clear();
		h_score.Add(start, start.EstimatedDistanceTo(goal));
		
		f_score.Clear();
		f_score.Add(start, h_score[start]);

		OpenSorter os = new OpenSorter(f_score);
		
		AStarNode current;
		AStarNode came_node_current = null;
		while (open.Count > 0) { //need to find a path, so search

			// The open list is sorted at the end of each pass, so index 0 holds the lowest f
			// score.
			current = open[0];

			if (current == goal) //if destination node reached 
				return ReconstructPath(new List<AStarNode>(), came_from, goal); //we found our path
										 		
			open.Remove(current);
			closed.Add(current);

			//if not starting node
			if (current != start) {
				// The predecessor is skipped as a neighbour and passed to DistanceTo, so a step's
				// cost may depend on where the node was entered from.
				came_node_current = came_from[current];
			}

			float temp_g_score;
			bool higher;
			foreach (var n in current.neighbours) {
				//if the neighbour is the node we came from
				//or it's already been closed
				//or it's not reachable 
				if (came_node_current == n || closed.Contains(n) || !current.CanMoveTo(n, traveller)) {
					continue;
				}

				temp_g_score = g_score[current] + current.DistanceTo(n, came_node_current, traveller);
				higher = true;
				// A newly seen neighbour always takes this route's scores; one already open is
				// updated only when this route is strictly cheaper.
				if (!open.Contains(n)) {
					open.Add(n);
				}
				else if (temp_g_score >= g_score[n]) {
					higher = false;
				}

				if (higher) {
					came_from[n] = current;
					g_score[n] = temp_g_score;
					h_score[n] = n.EstimatedDistanceTo(goal);
					f_score[n] = g_score[n] + h_score[n];
				}
			}

			open.Sort(os);
		} //end while
		return null; //search ended, no path found
	}

	/// <summary>
	/// Recurses to the predecessor before appending, so the path comes out start first; the start
	/// has no came_from entry and ends the recursion.
	/// </summary>
	public static List<AStarNode> ReconstructPath(List<AStarNode> path, Dictionary<AStarNode, AStarNode> came_from, AStarNode current_node) {
		if (came_from.ContainsKey(current_node)) { //if we already are familiar with this node
			ReconstructPath(path, came_from, came_from[current_node]);
		}
		path.Add(current_node);
		return path;
	}
}
