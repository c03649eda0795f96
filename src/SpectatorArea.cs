/*
 * Tracks a set of spectator seats. On Awake it fills the list from child SpectatorLocation
 * components when none are assigned. It counts unoccupied seats and places a spectator in the
 * first unoccupied one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Random = UnityEngine.Random;


//Spectators for a match
//has a pool of possible locations (populate at initialization)
public class SpectatorArea : MonoBehaviour
{
   [SerializeField] private List<SpectatorLocation> locations = new List<SpectatorLocation>();

   void Awake()
   {
      if (locations.Count == 0)
      {
         GetComponentsInChildren(locations);
      }
   }

   public int FreeLocationCount()
   {
      int count = 0;

      foreach (var loc in locations)
      {
         if (loc == null)
         {
            continue;
         }
         if (!loc.HasSpectator())
         {
            count += 1;
         }
      }

      return count;
   }

   public void AddSpectatorToFreeLoc(Spectator spec)
   {
      foreach (var loc in locations)
      {
         if (loc == null)
         {
            continue;
         }

         // Null entries are skipped. If every seat is taken, the spectator is left unplaced.
         if (!loc.HasSpectator())
         {
            loc.RegisterSpectator(spec);
            return;
         }
      }
   }
}
