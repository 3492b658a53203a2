/*
 * Backend data about a player's squad: its units and, for each chapter, the levels played in each
 * game mode with their ratings. Squad answers lookups by chapter, level and unit. It also merges
 * new level results into its chapter list, creating chapters as needed. The other classes are
 * LitJson value objects whose JsonAlias attributes map snake_case reply keys onto fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using LitJson;

namespace TelneRen.Backend.VO
{
    public sealed class Squad
    {
        /// <summary>
        /// These defaults, including the -1 values and the placeholder names, stay in place until a
        /// value is assigned.
        /// </summary>
        public Int32 xp = 0;

        [JsonAlias("user_id")]
        public Int32 userID = -1;

        public String id = "-1";

        [JsonAlias("squad_name")]
        public String squadName = "SQUADNAME";

        [JsonAlias("squad_name_safe")]
        public String safeSquadName = "AABBCC";

        public Int32 energy = -1;

        public List<Unit> units = new List<Unit> ();

        public List<SquadChapter> chapters = new List<SquadChapter> ();

        public Squad ()
        {
        }

        public SquadChapter GetChapter (Int32 chapterID)
        {
            return chapters.FirstOrDefault (chapter => chapter.chapterID == chapterID);
        }

        /// <summary>
        /// Returns null when either the chapter or the level for that game mode is missing.
        /// </summary>
        public Level GetLevel (Int32 chapterID, Int32 levelID, GameMode gameMode)
        {
            var chapter = GetChapter (chapterID);
            if (chapter != null)
            {
                return chapter.GetLevel (levelID, gameMode);
            }
            return null;
        }

        public void UpdateLevelProgress (Int32 chapterID, Level level, Boolean cumulative = false)
        {
            var chapter = chapters.FirstOrDefault (c => c.chapterID == chapterID);
            if (chapter == null)
            {
                chapter = new SquadChapter (chapterID);
                chapters.Add (chapter);
            }

            // A level is identified by both its ID and its game mode, so the same ID can be stored
            // once per mode.
            var oldLevel = chapter.levels.FirstOrDefault (l => l.levelID == level.levelID && l.gameMode == level.gameMode);
            // Cumulative merging ORs the ratings bit by bit: an old rating of 1 and a new one of 2
            // give 3, and 3 with 1 stays 3. The passed level object itself is not stored.
            if (cumulative && oldLevel != null)
            {
                oldLevel.rating |= level.rating;
            }
            else
            {
                // Otherwise the passed level replaces any old one, even if its rating is lower,
                // and goes to the end of the list. Remove does nothing when there was no old
                // level.
                chapter.levels.Remove (oldLevel);
                chapter.levels.Add (level);
            }
        }

        public void UpdateLevelProgress (Int32 chapterID, IEnumerable<Level> levels, Boolean cumulative = false)
        {
            foreach (var level in levels)
            {
                // Each level goes through the single-level merge in order, so a later level with
                // the same ID and mode wins, or has its rating ORed in.
                UpdateLevelProgress (chapterID, level, cumulative);
            }
        }

        public void AddUnit (Int32 unitID)
        {
            // Units are added under this squad's userID and without a duplicate check, so HasUnit
            // stays true while any copy remains.
            AddUnit (new Unit (userID, unitID));
        }

        public void AddUnit (AssetUnit unit)
        {
            AddUnit (new Unit (userID, unit.id));
        }

        public void AddUnit (Unit unit)
        {
            units.Add (unit);
        }

        public Boolean HasUnit (AssetUnit unit)
        {
            return HasUnit (unit.id);
        }

        public Boolean HasUnit (Int32 unitID)
        {
            // Matches on unitID only, ignoring which user the unit belongs to.
            return units.Any (unit => unit.unitID == unitID);
        }

        public override String ToString ()
        {
            return "[Squad]" + JsonMapper.ToJson (this);
        }
    }

    public sealed class Unit
    {
        [JsonAlias("unit_id")]
        public Int32 unitID;

        [JsonAlias("user_id")]
        public Int32 userID;

        public Unit ()
        {
        }

        public Unit (Int32 userID, Int32 unitID)
        {
            this.userID = userID;
            this.unitID = unitID;
        }
    }

    public sealed class Chapter
    {
        [JsonAlias("chapter_id")]
        public Int32 chapterID;

        [JsonAlias("user_id")]
        public Int32 userID;

        public Chapter ()
        {
        }

        public Chapter (Int32 userID, Int32 chapterID)
        {
            this.userID = userID;
            this.chapterID = chapterID;
        }
    }

    public sealed class SquadChapter
    {
        [JsonAlias("chapter_id")]
        public Int32 chapterID;

        public List<Level> levels = new List<Level> ();

        public SquadChapter ()
        {
        }

        public SquadChapter (Int32 chapterID)
        {
            this.chapterID = chapterID;
        }

        /// <summary>
        /// The passed list is kept as is, so later changes made through this chapter show up in the
        /// caller's list.
        /// </summary>
        public SquadChapter (Int32 chapterID, List<Level> levels)
        {
            this.chapterID = chapterID;
            this.levels = levels;
        }

        public Level GetLevel (Int32 levelID, GameMode gameMode = GameMode.Story)
        {
            // Without a game mode argument, only the Story entry for that ID is found.
            return levels.FirstOrDefault (level => level.levelID == levelID && level.gameMode == gameMode);
        }
    }

    public sealed class Level
    {
        [JsonAlias("level_id")]
        public Int32 levelID;

        public Int32 rating;

        [JsonAlias("play_mode")]
        public GameMode gameMode;

        public Level ()
        {
        }

        /// <summary>
        /// A new level defaults to rating 1 in Story mode.
        /// </summary>
        public Level (Int32 levelID, Int32 rating = 1, GameMode gameMode = GameMode.Story)
        {
            this.levelID = levelID;
            this.rating = rating;
            this.gameMode = gameMode;
        }

        public override String ToString ()
        {
            return "[Level]" + JsonMapper.ToJson (this);
        }
    }

    public sealed class Badge
    {
        [JsonAlias("badge_id")]
        public BadgeID badgeID;

        [JsonAlias("user_id")]
        public Int32 userID;

        public Badge ()
        {
        }

        public Badge (Int32 userID, BadgeID badgeID)
        {
            this.userID = userID;
            this.badgeID = badgeID;
        }
    }

    public sealed class SquadChapterProgress
    {
        public Int32 xp;
        public List<Level> levels;
    }
}
