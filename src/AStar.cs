/*
 * Finds a lowest-cost route between two hexes with A*, where the caller supplies the heuristic,
 * the cost of one step and the neighbour list as delegates. Open hexes wait in a priority queue
 * keyed by g plus heuristic, and settled hexes go into a closed set. cameFrom records each hex's
 * cheapest predecessor so far, and a final walk back from the goal turns it into the returned
 * path.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;

public static class AStar
{
    public static List<Hex> Compute (Hex start, Hex goal, Heuristic heuristic, EdgeCost cost, Neighbours neighbours)
    {
        var closedSet = new HashSet<Hex>();
        var nodeQueue = new PriorityQueue(11);
        var cameFrom = new Dictionary<Hex, Hex>();
        var gScore = new Dictionary<Hex, Int32>();
        var fScore = new Dictionary<Hex, Int32>();

        gScore.Add(start, 0);
        fScore.Add(start, gScore[start] + heuristic(start, goal));
        nodeQueue.Enqueue(fScore[start], start);

        var finalPath = new List<Hex>();
        while(nodeQueue.Count > 0)
        {
            var current = (Hex)nodeQueue.Dequeue();
            if(current.Equals(goal))
            {
                break;
            }

            closedSet.Add(current);

            var outNeighbours = neighbours(current);
            foreach(var neighbour in outNeighbours)
            {
                var neighbourCost = cost(current, neighbour);
                // A negative step cost marks the move as impassable. A hex already settled is
                // never reopened, even if this route reaches it more cheaply.
                if(neighbourCost < 0 || closedSet.Contains(neighbour))
                {
                    continue;
                }

                var tempG = gScore[current] + neighbourCost;
                // Dequeued hexes are already closed, so a hex missing from the queue here is new
                // and gets fresh scores. A queued hex is changed only when this route is cheaper,
                // and UpdateKey then moves it to its new priority.
                if(!nodeQueue.Contains(neighbour))
                {
                    gScore.Add(neighbour, tempG);
                    fScore.Add(neighbour, gScore[neighbour] + heuristic(neighbour, goal));
                    nodeQueue.Enqueue(fScore[neighbour], neighbour);
                    cameFrom.Add(neighbour, current);
                } else if(tempG < gScore[neighbour])
                {
                    gScore[neighbour] = tempG;
                    fScore[neighbour] = gScore[neighbour] + heuristic(neighbour, goal);
                    nodeQueue.UpdateKey(fScore[neighbour], neighbour);
                    cameFrom[neighbour] = current;
                }
            }
        }

        // The path runs from the first step after start up to goal. It is empty when goal was
        // never reached or when goal equals start. Example: with start A and goal B one step away,
        // cameFrom is {B:A}, so the walk collects B, stops at A and returns [B].
        for(var node = goal; cameFrom.ContainsKey(node); node = cameFrom[node])
        {
            finalPath.Add(node);
        }

        finalPath.Reverse();
        return finalPath;
    }
}
