/*
 * Moves data between the local project database and the mobile calculation service. Startup data
 * replaces the project's choice lists, room types and pipe spacings, and existing rooms are moved
 * onto the new room types. A calculation request is built from the project's settings, ordered
 * storeys and optional underlay files. A calculation result replaces the stored result info,
 * errors and result files and updates the matched rooms. Both Write methods finish with a single
 * Save on the shared UnitOfWorkForSmart, while RestoreAutoSettings only changes loaded entities
 * and does not call Save.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TalnoVo.Controls.Utils;
using TalnoVo.Smart.Core.Data;
using TalnoVo.Smart.Core.MainModule;

namespace TalnoVo.Smart.Core.Communication
{
	public class RequestAndResponseManager
	{
		public static void WriteStartupResultToDB(UnitOfWorkForSmart aSqlProjectsDatasource, int anActiveProjectId, MobileAppStartupDataResult aMobileAppStartupDataResult, string aCoveringOtherName)
		{
			WriteStartupResultToDBInternal(aSqlProjectsDatasource, anActiveProjectId, aMobileAppStartupDataResult, aCoveringOtherName);
		}

		private static void WriteStartupResultToDBInternal(UnitOfWorkForSmart aSqlProjectsDatasource, int anActiveProjectId, MobileAppStartupDataResult aMobileAppStartupDataResult, string aCoveringOtherName)
		{
			// This runs before the project-existence check, so the choice lists are removed even
			// when no Save follows in this method.
			foreach (var choiceListKind in Enum.GetValues(typeof(ChoiceListKind)).Cast<ChoiceListKind>())
			{
				aSqlProjectsDatasource.RemoveAllChoiceListsByListKindAndProjectId(anActiveProjectId, choiceListKind);
			}

			// When the project does not exist, everything below is skipped, including Save.
			if (aSqlProjectsDatasource.IsProjectExist(anActiveProjectId))
			{
				var generalSettings = aSqlProjectsDatasource.GetGeneralSettingsForProject(anActiveProjectId);

				// With no startup result or no general settings, nothing is rebuilt and only the
				// Save below runs.
				if (aMobileAppStartupDataResult != null && generalSettings != null)
				{
					var projectData = aSqlProjectsDatasource.GetProjectDataForProject(anActiveProjectId);
					projectData.WasGeneralDataReceived = true;
					
					// Copies the received general settings onto the stored GeneralSettings entity
					// in place.
					DbInfrastructureConverter.UpdateDbtFromInfrastructure(aMobileAppStartupDataResult.GeneralSettings, generalSettings);


					#region room types & pipe spacings

					// Keyed by Id so ReassignRoomTypes can find each room's previous type from
					// room.RoomTypeId.
					var currentRoomTypes = DataManager.GetBufferedRoomTypesForProject(aSqlProjectsDatasource, anActiveProjectId).ToDictionary(x => x.Id);
					var newRoomTypes = new List<RoomType>();
					// New room types are created as fresh entities, and the old ones stay until
					// the rooms have been moved off them.
					foreach (var item in aMobileAppStartupDataResult.RoomTypes)
					{
						var roomType = aSqlProjectsDatasource.CreateObject<RoomType>();
						DbInfrastructureConverter.UpdateDbtFromInfrastructure(item, anActiveProjectId, roomType);
						newRoomTypes.Add(roomType);
					}
					// This must run before the old types are deleted, because it reads each old
					// type's Name to choose the replacement.
					ReassignRoomTypes(aSqlProjectsDatasource, anActiveProjectId, currentRoomTypes, newRoomTypes);
					foreach (var currentRoomType in currentRoomTypes.Values)
					{
						// Every previous type is deleted, including those that had a new type with
						// the same name.
						currentRoomType.Delete();
					}
					
					// Drops the buffered copy of the types that were just deleted.
					DataManager.ClearBufferedRoomTypesForProject(anActiveProjectId);
					
					// ToArray copies the sequence first, so the loop does not depend on whether
					// Delete changes the source collection.
					foreach (var pipeSpacing in aSqlProjectsDatasource.GetAllPipeSpacingsForProject(anActiveProjectId).ToArray())
					{
						pipeSpacing.Delete();
					}
					// Unlike room types, pipe spacings are replaced outright, and nothing is
					// mapped from old to new.
					foreach (var item in aMobileAppStartupDataResult.PipeSpacings)
					{
						var pipeSpacing = aSqlProjectsDatasource.CreateObject<PipeSpacing>();
						DbInfrastructureConverter.UpdateDbtFromInfrastructure(item, anActiveProjectId, pipeSpacing);
					}

					#endregion

					// AddChoiceListToDb ignores a null list or one with null Entries, so optional
					// sections need no check here.
					AddChoiceListToDb(aSqlProjectsDatasource, aMobileAppStartupDataResult.Systems, ChoiceListKind.System, anActiveProjectId);
					
					if (aMobileAppStartupDataResult.PipesBySystem != null) //24.08.2017
					{
						foreach (var mobileAppChoiceList in aMobileAppStartupDataResult.PipesBySystem)
						{
							AddChoiceListToDb(aSqlProjectsDatasource, mobileAppChoiceList, ChoiceListKind.Pipe, anActiveProjectId);
						}
					}
					
					#region 06.03.2017

					if (aMobileAppStartupDataResult.PlatesBySystem != null) //24.08.2017
					{
						foreach (var mobileAppChoiceList in aMobileAppStartupDataResult.PlatesBySystem)
						{
							AddChoiceListToDb(aSqlProjectsDatasource, mobileAppChoiceList, ChoiceListKind.SystemPlate, anActiveProjectId);
						}
					}

					#endregion

					AddChoiceListToDb(aSqlProjectsDatasource, aMobileAppStartupDataResult.ManifoldTypes, ChoiceListKind.ManifoldType, anActiveProjectId);

					// Per-system manifold lists are stored under the same ManifoldType kind as the
					// general list above, each with its own ListId.
					if (aMobileAppStartupDataResult.ManifoldsBySystem != null && aMobileAppStartupDataResult.ManifoldsBySystem.Any())
					{
						foreach (var manifoldBySystem in aMobileAppStartupDataResult.ManifoldsBySystem)
						{
							AddChoiceListToDb(aSqlProjectsDatasource, manifoldBySystem, ChoiceListKind.ManifoldType, anActiveProjectId);
						}
					}

					// Coverings get one extra entry for the "other" choice, using the caller's
					// display name and Metka -1.
					AddChoiceListToDb(aSqlProjectsDatasource, aMobileAppStartupDataResult.Coverings, ChoiceListKind.Covering, anActiveProjectId, CreateOtherCovering(aCoveringOtherName));
					foreach (var manifoldCabinet in aMobileAppStartupDataResult.ManifoldCabinet)
					{
						AddChoiceListToDb(aSqlProjectsDatasource, manifoldCabinet, ChoiceListKind.ManifoldCabinet, anActiveProjectId);
					}
					
					#region 15.12.2017

					AddChoiceListToDb(aSqlProjectsDatasource, aMobileAppStartupDataResult.ControlSystems, ChoiceListKind.ControlSystem, anActiveProjectId);
					foreach (var roomThermostat in aMobileAppStartupDataResult.RoomThermostats)
					{
						AddChoiceListToDb(aSqlProjectsDatasource, roomThermostat, ChoiceListKind.RoomThermostat, anActiveProjectId);
					}

					if (aMobileAppStartupDataResult.ManifoldSet != null)//24.08.2017
					{
						foreach (var manifoldSet in aMobileAppStartupDataResult.ManifoldSet)
						{
							AddChoiceListToDb(aSqlProjectsDatasource, manifoldSet, ChoiceListKind.ManifoldSet, anActiveProjectId);
						}
					}
          
          #endregion

					foreach (var item in aMobileAppStartupDataResult.Screed)
					{
						AddChoiceListToDb(aSqlProjectsDatasource, item, ChoiceListKind.Screed, anActiveProjectId);
					}
				}
				// Runs whenever the project exists, even if nothing was rebuilt, so the
				// choice-list removals above are saved.
				aSqlProjectsDatasource.Save();
			}
		}

		/// <summary>
		/// Moves each project room whose type was a previous type onto the new type with the same
		/// Name, or onto the first new type when no name matches. Example: a room on old "Bathroom"
		/// (Id 5) goes to the new "Bathroom"; a room on a dropped "Garage" goes to newRoomTypes[0].
		/// Rooms whose type Id is not among the previous types are left alone. Save is called only
		/// if at least one room changed.
		/// </summary>
		private static void ReassignRoomTypes(UnitOfWorkForSmart aSqlProjectsDatasource, int anActiveProjectId, Dictionary<int, RoomType> previousRoomTypes, List<RoomType> newRoomTypes)
		{
			bool wasChanged = false;
			foreach (var room in GetAllRoomsForProject(aSqlProjectsDatasource, anActiveProjectId))
			{
				RoomType oldRoomType;
				if (previousRoomTypes.TryGetValue(room.RoomTypeId, out oldRoomType))
				{
					room.RoomTypeId = (newRoomTypes.FirstOrDefault(rt=>rt.Name == oldRoomType.Name) ?? newRoomTypes.FirstOrDefault()).Id;
					wasChanged = true;
				}
			}

			if (wasChanged)
			{
				aSqlProjectsDatasource.Save();
			}
		}

		/// <summary>
		/// Builds the extra entry that is appended after the received covering entries.
		/// </summary>
		private static MobileAppChoiceListEntry CreateOtherCovering(string aCoveringOtherName)
		{
			return new MobileAppChoiceListEntry
			{
				DisplayText = aCoveringOtherName,
				Metka = -1
			};
		}

		/// <summary>
		/// Creates one ChoiceList for the project and kind, then one ChoiceListEntry for each
		/// received entry and each additional entry, all linked by the list's Id. When the list or
		/// its Entries is null, nothing is created and the additional entries are dropped too.
		/// </summary>
		private static void AddChoiceListToDb(UnitOfWorkForSmart sqlProjectsDatasource, MobileAppChoiceList choiceList, ChoiceListKind choiceListKind, int projectId, params MobileAppChoiceListEntry[] anAdditionalEntries)
		{
			if (choiceList?.Entries != null)
			{
				var dbChoiceList = sqlProjectsDatasource.CreateObject<ChoiceList>();
				DbInfrastructureConverter.UpdateDbtFromInfrastructure(choiceList, dbChoiceList);
				dbChoiceList.ProjectId = projectId;
				dbChoiceList.ChoiceListKind = choiceListKind;
				dbChoiceList.ListId = choiceList.ListId;
				// The Id is read right after CreateObject, before any Save, and is used as the
				// foreign key of every entry below.
				int choiceListId = dbChoiceList.Id;

				// With no extra entries the params array is empty, so Concat adds nothing.
				foreach (var item in choiceList.Entries.Concat(anAdditionalEntries))
				{
					var choiceListEntry = sqlProjectsDatasource.CreateObject<ChoiceListEntry>();
					DbInfrastructureConverter.UpdateDbtFromInfrastructure(item, choiceListEntry);
					choiceListEntry.ChoiceListId = choiceListId;
				}
			}
		}

		/// <summary>
		/// The storeys come from the ordered query and are used both for Storeys and for the
		/// underlay streams, so both follow the same order.
		/// </summary>
		public static MobileAppCalculationRequest CreateCalculationRequest(UnitOfWorkForSmart aUnitOfWorkForSmart, int aProjectId, DebugSettings aDebugSettings, bool aSendEmailAfter, bool aSendMailOnlyToDesigner, string aCurrentCultureInfoName, string aOSName, string aOSVersion, string aPartnerEmail)
		{
			var request = new MobileAppCalculationRequest();
			var generalSettings = aUnitOfWorkForSmart.GetGeneralSettingsForProject(aProjectId);
			request.GeneralSettings = generalSettings.ToInfrastructure();
			var storeys = aUnitOfWorkForSmart.GetAllStoreysForProjectOrdered(aProjectId);
			request.Storeys = storeys.Select(s => s.ToInfrastructure(aUnitOfWorkForSmart)).ToArray();

			request.SendEmailAfter = aSendEmailAfter;

			var projectStaticData = aUnitOfWorkForSmart.GetStaticProjectData();
			request.ProjectData = aUnitOfWorkForSmart.GetProjectDataForProject(aProjectId).ToInfrastructure(projectStaticData, aPartnerEmail);

			var project = aUnitOfWorkForSmart.GetProjectById(aProjectId);
			request.ProjectIdData = project.ToInfrastructure(aDebugSettings, projectStaticData, aCurrentCultureInfoName, aOSName, aOSVersion);

			// The defaults send no underlay data; they are replaced only when an email is
			// requested.
			request.Underlays = Stream.Null;
			request.UnderlayLengths = new long[0];

			if (aSendEmailAfter)
			{
				MemoryStream bytes;
				long[] lengths;
				// An unheated storey, or one without a file, passes an empty stream instead of
				// being skipped, so the streams given to JoinStreams match Storeys one for one.
				CloudStreamUtils.JoinStreams(storeys.Select(s => s.OriginalFileBytes == null || !s.IsHeated ? new MemoryStream() : new MemoryStream(s.OriginalFileBytes)), out bytes, out lengths);
				request.Underlays = bytes;
				request.UnderlayLengths = lengths;
			}

			// Blanks these three addresses after conversion; all other ProjectData fields are left
			// as converted.
			if (aSendMailOnlyToDesigner)
			{
				request.ProjectData.AdditionalEmail1 = string.Empty;
				request.ProjectData.AdditionalEmail2 = string.Empty;
				request.ProjectData.ClientEmail = string.Empty;
			}
			return request;
		}

		public static void WriteCalculationResultToDB(UnitOfWorkForSmart aSqlProjectsDatasource, int aProjectId, MobileAppCalculationResult aMobileAppCalculationResult)
		{
			WriteCalculationResultToDBInternal(aSqlProjectsDatasource, aProjectId, aMobileAppCalculationResult);
		}

		/// <summary>
		/// Reuses or creates the project's CalcResultInfo, rewrites its errors and result files,
		/// copies room results onto rooms, stamps LastCalculationDate and saves once at the end.
		/// </summary>
		private static void WriteCalculationResultToDBInternal(UnitOfWorkForSmart aSqlProjectsDatasource, int aProjectId, MobileAppCalculationResult aMobileAppCalculationResult)
		{

			// SingleOrDefault allows at most one result info per project and throws if there are
			// more.
			var calcResultInfo = aSqlProjectsDatasource.GetAllCalcResultInfosForProject(aProjectId).SingleOrDefault();


			if (calcResultInfo == null)
			{
				calcResultInfo = aSqlProjectsDatasource.CreateObject<CalcResultInfo>();
				calcResultInfo.ProjectId = aProjectId;
			}

			DbInfrastructureConverter.UpdateDbtFromInfrastructure(aMobileAppCalculationResult.ResultInfo, aProjectId, calcResultInfo);

			// Old errors are deleted before the new ones are added, so the set is replaced, not
			// merged.
			foreach (var error in aSqlProjectsDatasource.GetAllErrorsForCalcResultInfo(calcResultInfo.Id))
			{
				error.Delete();
			}

			var errors = aMobileAppCalculationResult.ResultInfo.ErrorEntries;
			if (errors != null)
			{
				foreach (var item in errors)
				{
					var error = aSqlProjectsDatasource.CreateObject<Error>();
					error.CalcResultInfoId = calcResultInfo.Id;
					DbInfrastructureConverter.UpdateDbtFromInfrastructure(item, error);
				}
			}

			// Stored result files are removed even when the new result carries none.
			foreach (var resultsFileInfo in aSqlProjectsDatasource.GetAllResultsFileInfosForProject(aProjectId))
			{
				resultsFileInfo.Delete();
			}

			if (aMobileAppCalculationResult.ResultsFileInfo != null && aMobileAppCalculationResult.ResultsToDisplay != null)
			{
				// ResultsToDisplay is one stream, cut into parts using the lengths listed in
				// ResultsFileInfo, in order.
				var streams = CloudStreamUtils.SplitStream(aMobileAppCalculationResult.ResultsToDisplay, aMobileAppCalculationResult.ResultsFileInfo.Select(x=>x.ResultFileLength).ToArray());
				for (int i = 0; i < streams.Length; i++)
				{
					var resultsFileInfo = aSqlProjectsDatasource.CreateObject<ResultsFileInfo>();
					// The index also gives the file type, following the ResultFileType order: part
					// 0 becomes Materials and part 1 becomes Parameters.
					DbInfrastructureConverter.UpdateDbtFromInfrastructure(aMobileAppCalculationResult.ResultsFileInfo[i], aProjectId, (ResultFileType)i, streams[i], resultsFileInfo);
				}
			}

			if (aMobileAppCalculationResult.RoomResults != null)
			{
				// ToDictionary throws if two room results share a RoomId.
				var roomsResults = aMobileAppCalculationResult.RoomResults.ToDictionary(r => r.RoomId);
				
				// GetAllRooms is not filtered by project, and rooms are matched to results only by
				// Id.
				foreach (var room in aSqlProjectsDatasource.GetAllRooms())
				{
					MobileAppRoomResult roomResult;
					if (roomsResults.TryGetValue(room.Id, out roomResult))
					{
						room.ManifoldId = roomResult.AssignedManifoldForPGId;
						room.OdstepUkladaniaPG = roomResult.OdstepUkladaniaPG;
						room.IloscPG = roomResult.IloscPG;//02.03.2017
					}
				}
			}

			var projectData = aSqlProjectsDatasource.GetProjectDataForProject(aProjectId);
			if (projectData != null)
			{
				// Records the UTC time at which the result was stored.
				projectData.LastCalculationDate = DateTime.UtcNow;

			}
			aSqlProjectsDatasource.Save();   
		}

		/// <summary>
		/// Gathers the project's storey ids into a set and selects the rooms whose StoreyId is in
		/// it.
		/// </summary>
		private static IEnumerable<Room> GetAllRoomsForProject(UnitOfWorkForSmart aSqlProjectsDatasource, int aProjectId)
		{
			HashSet<int> storeysIds = aSqlProjectsDatasource.GetAllStoreysForProject(aProjectId).ToHashSet(x => x.Id);
			return aSqlProjectsDatasource.GetAllRoomsForStoreys(r => storeysIds.Contains(r.StoreyId));
		}

		/// <summary>
		/// Sets the covering, pipe spacing, cabinet and type auto flags back to true for every room
		/// and manifold on the project's storeys.
		/// </summary>
		public static void RestoreAutoSettings(UnitOfWorkForSmart aSqlProjectsDatasource, int aProjectId)
		{
			foreach (var storey in aSqlProjectsDatasource.GetAllStoreysForProject(aProjectId))
			{
				foreach (var room in aSqlProjectsDatasource.GetAllRoomsForStorey(storey.Id))
				{
					room.IsCoveringAuto = true;
					room.IsPipeSpacingAuto = true;
				}

				foreach (var manifold in aSqlProjectsDatasource.GetAllManifoldsForStorey(storey.Id))
				{
					manifold.CabinetAuto = true;
					manifold.TypeAuto = true;
				}
			}
		}
	}
}
