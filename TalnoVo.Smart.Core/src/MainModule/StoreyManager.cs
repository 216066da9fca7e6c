/*
 * Maintains the storeys of a project as a list ordered by StoreyIndex, with index 0 at the bottom
 * and the highest index at the top. AddStorey and DeleteStorey shift indices to keep them
 * contiguous, recompute automatic above and under surroundings and the last-storey flag, rename,
 * and then save. RenameStoreys assigns automatic names from the lists given to SetStoreyNames and
 * returns only the storeys whose name changed. The room and manifold renamers then rewrite names
 * on just those storeys; those names end in two digits and start with the storey name, after the
 * symbol prefix for manifolds.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using TalnoVo.Smart.Core.Data;

namespace TalnoVo.Smart.Core.MainModule
{
    public static class StoreyManager
    {
        public enum AddStoreyResult
        {
            Added,
            ReachedMaxStoreyCount     // maximum storey count was reached
        };

        public enum AddOrDeleteStoreyType
        {
            AddStoreyBelow = 0,
            AddStoreyAbove = 1,
            DeleteStorey = 2
        };

        private static string _basementName;
        private static string _atticName;
        private static string[] _heatedStoreyNames;
        private static string[] _undergroundHeatedStoreyNames;
        public static string ManifoldSymbolPrefix { get; private set; } 
        private static Regex _manifoldNameRegex;
        

        /// <summary>
        /// Returns ReachedMaxStoreyCount without changing or saving anything when the project
        /// already has 10 storeys. First throws if aCurrStoreyId is not among the project's
        /// storeys.
        /// </summary>
        public static AddStoreyResult AddStorey(UnitOfWorkForSmart aDataSource, int aCurrProjectId, int aCurrStoreyId, AddOrDeleteStoreyType aAddOrDeleteStoreyType)
        {
            var allStoreyForProject = aDataSource.GetAllStoreysForProjectOrdered(aCurrProjectId);
            var changedStoreys = new HashSet<Storey>();

            if (allStoreyForProject.Count >= 10) // maximum count of storeys = 10
            {
                return AddStoreyResult.ReachedMaxStoreyCount;
            }
            
            var currStorey = allStoreyForProject.First(s => s.Id == aCurrStoreyId);

            // Only automatic surroundings are updated, and only on the side where the new storey
            // will sit: adding below gives the current storey a storey under it, adding above
            // gives it one over it.
            if (currStorey.IsSurroundingUnderTypeAuto && aAddOrDeleteStoreyType == AddOrDeleteStoreyType.AddStoreyBelow
                                                     && currStorey.SurroundingUnderType != SurroundingUnderType.Other_storey)
            {
                currStorey.SurroundingUnderType = SurroundingUnderType.Other_storey;
                changedStoreys.Add(currStorey);
            }
            else if (currStorey.IsSurroundingAboveTypeAuto && aAddOrDeleteStoreyType == AddOrDeleteStoreyType.AddStoreyAbove
                     && currStorey.SurroundingAboveType != SurroundingAboveType.Other_storey)
            {
                currStorey.SurroundingAboveType = SurroundingAboveType.Other_storey;
                changedStoreys.Add(currStorey);
            }
            
            var orderNum = currStorey.StoreyIndex;
            IEnumerable<Storey> filteredStoreys;

            // Example: with the current storey at index 2, adding below moves indices 2 and up to
            // 3 and up and the new storey takes 2; adding above moves 3 and up and the new storey
            // takes 3.
            if (aAddOrDeleteStoreyType == AddOrDeleteStoreyType.AddStoreyBelow)
            {
                filteredStoreys = allStoreyForProject.Where(s => s.StoreyIndex >= orderNum);
            }
            else
            {
                filteredStoreys = allStoreyForProject.Where(s => s.StoreyIndex > orderNum);
            }

            foreach (var storey in filteredStoreys)
            {
                storey.StoreyIndex++;
                changedStoreys.Add(storey);
            }

            var newStorey = aDataSource.CreateObject<Storey>();
            newStorey.StoreyIndex = orderNum + (aAddOrDeleteStoreyType == AddOrDeleteStoreyType.AddStoreyAbove ? 1 : 0);
            newStorey.FilePath = "";
            newStorey.ProjectId = aCurrProjectId;
            newStorey.IsHeated = currStorey.IsHeated;
            newStorey.IsBelowGround = currStorey.IsBelowGround;
            newStorey.Temperature.SetDefaults(ExpressionDefaultType.Temperature, currStorey.Temperature.Value);
            // Only adding above the topmost storey moves the last-storey flag to the new storey.
            if (ReferenceEquals(currStorey, allStoreyForProject.Last()) && aAddOrDeleteStoreyType == AddOrDeleteStoreyType.AddStoreyAbove)
            {
                currStorey.IsLastStoreyInBuilding = false;
                newStorey.IsLastStoreyInBuilding = true;
            }
            // Insert by StoreyIndex relies on list positions equalling indices 0..n-1; the shift
            // above leaves exactly the gap the new storey fills.
            allStoreyForProject.Insert(newStorey.StoreyIndex, newStorey);

            // Computed after the insert so the new storey is compared against the full list: a new
            // top storey gets Outside_air, a new bottom storey Ground, and any other storey
            // Other_storey.
            newStorey.SurroundingAboveType = GetSurroundingAboveTypeAutoValue(newStorey, allStoreyForProject);
            newStorey.SurroundingUnderType = GetSurroundingUnderTypeAutoValue(newStorey, allStoreyForProject);
            changedStoreys.Add(newStorey);

            // The whole list is renamed because the shift changes the number-based names of every
            // storey above the insertion point.
            var renamedStoreys = RenameStoreys(aDataSource, allStoreyForProject);
            RenameRoomsOnStories(aDataSource, renamedStoreys);
            RenameManifoldsOnStories(aDataSource, renamedStoreys);

            // One Save commits the index shifts, the new storey, the surroundings and all renames
            // together.
            aDataSource.Save();

            return AddStoreyResult.Added;
        }

        public static void DeleteStorey(UnitOfWorkForSmart aDataSource, int aCurrProjectId, int aCurrStoreyId)
        {
            var allStoreyForProject = aDataSource.GetAllStoreysForProjectOrdered(aCurrProjectId);
            // An id not found in the project leaves everything unchanged and saves nothing.
            var storeyToDelete = allStoreyForProject.FirstOrDefault(s => s.Id == aCurrStoreyId);

            if (storeyToDelete != null)
            {
                var storeyToDeleteIndex = storeyToDelete.StoreyIndex;
                // Found before removal, because afterwards the list's last element is a different
                // storey.
                var deletingLastStorey = ReferenceEquals(storeyToDelete, allStoreyForProject.Last());
                allStoreyForProject.Remove(storeyToDelete);
                
                // Closes the gap, e.g. deleting index 2 of 0..4 leaves 0..3.
                foreach (var storeyToUpIndex in allStoreyForProject.Where(s => s.StoreyIndex > storeyToDeleteIndex))
                {
                    storeyToUpIndex.StoreyIndex--;
                }

                var changedStoreys = new HashSet<Storey>();
                // aboveStorey is the storey now at the index just below the deleted one; its
                // automatic above surrounding becomes Outside_air if it is now the top storey.
                var aboveStorey = allStoreyForProject.FirstOrDefault(s => s.StoreyIndex == storeyToDeleteIndex - 1);
                if (aboveStorey != null && aboveStorey.IsSurroundingAboveTypeAuto)
                {
                    aboveStorey.SurroundingAboveType = GetSurroundingAboveTypeAutoValue(aboveStorey, allStoreyForProject);
                    changedStoreys.Add(aboveStorey);
                }
                
                // underStorey is the storey that moved down into the deleted index; its automatic
                // under surrounding becomes Ground if it is now the lowest storey.
                var underStorey = allStoreyForProject.FirstOrDefault(s => s.StoreyIndex == storeyToDeleteIndex);
                if (underStorey != null && underStorey.IsSurroundingUnderTypeAuto)
                {
                    underStorey.SurroundingUnderType = GetSurroundingUnderTypeAutoValue(underStorey, allStoreyForProject);
                    changedStoreys.Add(underStorey);
                }

                // When the top storey is removed, the storey now on top takes over its
                // IsLastStoreyInBuilding value.
                if (deletingLastStorey && aboveStorey != null)
                {
                    aboveStorey.IsLastStoreyInBuilding = storeyToDelete.IsLastStoreyInBuilding;
                }
                
                storeyToDelete.Delete();
                allStoreyForProject.Remove(storeyToDelete);
                
                var renamedStoreys = RenameStoreys(aDataSource, allStoreyForProject);
                RenameRoomsOnStories(aDataSource, renamedStoreys);
                RenameManifoldsOnStories(aDataSource, renamedStoreys);

                aDataSource.Save();
            }
        }
        
        /// <summary>
        /// Storeys are compared by Id; the list must not be empty, since ElementAt(0) throws on an
        /// empty sequence. Only the storey with the highest StoreyIndex gets Outside_air.
        /// </summary>
        public static SurroundingAboveType GetSurroundingAboveTypeAutoValue(Storey aCurrStorey, IEnumerable<Storey> anAllStoreyForProject)
        {
            anAllStoreyForProject = anAllStoreyForProject.OrderByDescending(s => s.StoreyIndex).ToList();
            if (anAllStoreyForProject.ElementAt(0).Id != aCurrStorey.Id)
            {
                return SurroundingAboveType.Other_storey;
            }
            else
            {
                return SurroundingAboveType.Outside_air;
            }
        }

        /// <summary>
        /// Mirrors the above check with ascending order: only the storey with the lowest
        /// StoreyIndex gets Ground.
        /// </summary>
        public static SurroundingUnderType GetSurroundingUnderTypeAutoValue(Storey aCurrStorey, IEnumerable<Storey> anAllStoreyForProject)
        {
            anAllStoreyForProject = anAllStoreyForProject.OrderBy(s => s.StoreyIndex).ToList();
            if (anAllStoreyForProject.ElementAt(0).Id != aCurrStorey.Id)
            {
                return SurroundingUnderType.Other_storey;
            }
            else
            {
                return SurroundingUnderType.Ground;
            }
        }

        /// <summary>
        /// Example: with the default limit of 25, a 30-character name becomes its first 22
        /// characters plus "...", 25 in all. A limit of zero or less disables truncation, and an
        /// empty name returns noName untouched.
        /// </summary>
        public static string GetStoreyName(Storey storey, string noName, int maxStoreyNameLength = 25)
        {
            string storeyName;
            if (string.IsNullOrEmpty(storey.Name))
            {
                storeyName = noName;
            }
            else
            {
                storeyName = storey.Name;
                if (maxStoreyNameLength > 0 && storeyName.Length > maxStoreyNameLength)
                {
                    storeyName = storeyName.Substring(0, maxStoreyNameLength - 3) + "...";
                }
            }
            return storeyName;
        }

        /// <summary>
        /// Must be called before any renaming, since the name arrays are null until set. Each list
        /// is comma separated and empty entries are dropped, so "a,,b" gives two names and shifts
        /// the positions of the later ones. The cached manifold regex is cleared so the next use is
        /// built from the new prefix.
        /// </summary>
        public static void SetStoreyNames(string aBasementName, string aAtticName, string aHeatedStoreyNames, string anUndergroundHeatedStoreyNames, string aManifoldSymbolPrefix)
        {
            _basementName = aBasementName;
            _atticName = aAtticName;
            _heatedStoreyNames = aHeatedStoreyNames.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            _undergroundHeatedStoreyNames = anUndergroundHeatedStoreyNames.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            ManifoldSymbolPrefix = aManifoldSymbolPrefix;
            _manifoldNameRegex = null;
        }

        /// <summary>
        /// Changes names only in memory; saving is left to the caller.
        /// </summary>
        public static void RenameStoreysAndRoomsAndManifoldsOnStoreys(
            UnitOfWorkForSmart aDataSource, IEnumerable<Storey> aStories)
        {
            var storiesWithSignificantChanges = RenameStoreys(aDataSource, aStories);
            RenameRoomsOnStories(aDataSource, storiesWithSignificantChanges);
            RenameManifoldsOnStories(aDataSource, storiesWithSignificantChanges);
        }

        /// <summary>
        /// aStories must be all the project's storeys in StoreyIndex order, because numBelowGround
        /// is counted over this sequence and unheated storeys are classed by their position
        /// relative to heated ones.
        /// </summary>
        public static List<Storey> RenameStoreys(UnitOfWorkForSmart aDataSource, IEnumerable<Storey> aStories)
        {
            var storiesWithSignificantChanges = new List<Storey>();
            var orderedStories = aStories as Storey[] ?? aStories.ToArray();
            var numBelowGround = orderedStories.Count(s => s.IsBelowGround);
            var firstHeatedIndex = int.MaxValue;

            for (var currIndex = 0; currIndex < orderedStories.Length; currIndex++)
            {
                var story = orderedStories[currIndex];
                // Example: with two storeys below ground, indices 0 and 1 give -2 and -1, so the
                // underground heated names used are 1 and 0; index 2 gives 0, the first heated
                // name.
                var storyNumber = story.StoreyIndex - numBelowGround;
                string storyNewName;

                if (story.IsHeated)
                {
                    storyNewName = story.IsBelowGround
                        ? GetUndergroundHeatedStoreyName(Math.Abs(storyNumber + 1))
                        : GetHeatedStoreyName(storyNumber);
                    // Holds the position of the most recent heated storey, so an unheated storey
                    // before any heated storey is named as basement and any later one as attic.
                    firstHeatedIndex = currIndex;
                }
                else
                {
                    storyNewName = currIndex < firstHeatedIndex ? _basementName : _atticName;
                }

                // Storeys with NameIsAuto cleared keep their name and are not reported as changed.
                if (storyNewName != story.Name && story.NameIsAuto)
                {
                    story.Name = storyNewName;
                    storiesWithSignificantChanges.Add(story);
                }
            }

            return storiesWithSignificantChanges;
        }

        private static string GetHeatedStoreyName(int aStoreyNumber)
        {
            if (aStoreyNumber < 0 || aStoreyNumber >= _heatedStoreyNames.Length)
            {
                // A number outside the configured list is shown as the number itself in the
                // current culture, e.g. 5 with three names gives "5".
                return aStoreyNumber.ToString(CultureInfo.CurrentCulture);
            }

            return _heatedStoreyNames[aStoreyNumber];
        }

        private static string GetUndergroundHeatedStoreyName(int aStoreyNumber)
        {
            if (aStoreyNumber < 0 || aStoreyNumber >= _undergroundHeatedStoreyNames.Length)
            {
                return aStoreyNumber.ToString(CultureInfo.CurrentCulture);
            }

            return _undergroundHeatedStoreyNames[aStoreyNumber];
        }

        /// <summary>
        /// Built lazily from the current prefix and cached until SetStoreyNames clears it. Without
        /// anchors, the replacement covers the text from the prefix to the last two digits, so any
        /// text before the prefix is kept.
        /// </summary>
        private static Regex ManifoldNameRegex => _manifoldNameRegex ?? (_manifoldNameRegex = new Regex(ManifoldSymbolPrefix + "([\\s\\S]+)(\\d\\d)"));

        /// <summary>
        /// Appending "00" tests whether the storey name can head a room name; a null or empty name
        /// yields only "00", which does not match, so that storey is skipped. ToDictionary throws
        /// if two storeys share an Id.
        /// </summary>
        public static void RenameRoomsOnStories(UnitOfWorkForSmart aDataSource, IEnumerable<Storey> aStories)
        {
            var storyNamesDict = aStories
                .Where(s => RoomNameRegex.IsMatch(s.Name + "00"))
                .ToDictionary(s => s.Id);

            if (!storyNamesDict.Any())
            {
                return;
            }

            var storyIdsHashset = new HashSet<int>(storyNamesDict.Keys);
            var roomsOnAllChangedStories = aDataSource.GetAllRoomsForStoreys(r => storyIdsHashset.Contains(r.StoreyId));

            foreach (var room in roomsOnAllChangedStories.Where(r => RoomNameRegex.IsMatch(r.Name)))
            {
                // Every room name with at least one character before its last two digits is
                // rewritten, whatever its prefix was. Example: a room "EG05" on a storey now named
                // "OG1" becomes "OG105".
                var newRoomName = RoomNameRegex.Replace(room.Name, storyNamesDict[room.StoreyId].Name + "$2");
                if (newRoomName != room.Name)
                {
                    room.Name = newRoomName;
                }
            }
        }

        private static readonly Regex RoomNameRegex = new Regex(@"([\s\S]+)(\d\d)");

        public static void RenameManifoldsOnStories(UnitOfWorkForSmart aDataSource, IEnumerable<Storey> aStories)
        {
            // Same test as for rooms, with the symbol prefix in front so the storey name is
            // checked in the form manifold names take.
            var storyNamesDict = aStories
                .Where(s => ManifoldNameRegex.IsMatch(ManifoldSymbolPrefix + s.Name + "00"))
                .ToDictionary(s => s.Id);

            if (!storyNamesDict.Any())
            {
                return;
            }

            var storyIdsHashset = new HashSet<int>(storyNamesDict.Keys);
            var manifoldsOnAllChangedStories = aDataSource.GetAllManifoldsForStoreys(r => storyIdsHashset.Contains(r.StoreyId));

            foreach (var manifold in manifoldsOnAllChangedStories.Where(r => ManifoldNameRegex.IsMatch(r.Name)))
            {
                // Example: with prefix "V" and storey name "OG1", a manifold "VEG01" becomes
                // "VOG101".
                var newManifoldName = ManifoldNameRegex.Replace(manifold.Name, ManifoldSymbolPrefix + storyNamesDict[manifold.StoreyId].Name + "$2");
                if (newManifoldName != manifold.Name)
                {
                    manifold.Name = newManifoldName;
                }
            }
        }
    }
}
