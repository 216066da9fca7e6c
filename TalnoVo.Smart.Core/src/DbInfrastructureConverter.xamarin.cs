/*
 * Converts local data records to service transfer objects and back, with static overloads per
 * record type and no shared state. Outgoing calls build new objects, nested expression values
 * included; incoming calls overwrite an existing record except its Id. For project, project data,
 * room and storey, a private generated converter is wrapped by a public overload that adds
 * context. For calc result info, pipe spacing, results file info and room type, the private update
 * is wrapped so it also sets ProjectId. A storey pulls its rooms, each with its room type, and its
 * manifolds from the unit of work.
 */
using System;
using System.Linq;

using TalnoVo.Controls.Utils;

using Dbt = TalnoVo.Smart.Core.Data;
using Infra = TalnoVo.Smart.Core;
using System.IO;

namespace TalnoVo.Smart.Core
{
    /// <summary>
    /// Maps local SQLite records to the transfer objects sent to the calculation service and copies
    /// service answers back onto existing local records. ToInfrastructure methods build a fresh
    /// object; UpdateDbtFromInfrastructure methods overwrite fields in place.
    /// </summary>
    public static class DbInfrastructureConverter
    {
        /// <summary>
        /// A null record yields an empty transfer object rather than null, so callers can always
        /// dereference the result. The same null rule holds for every ToInfrastructure overload
        /// here.
        /// </summary>
        public static Infra.MobileAppCalcResultInfo ToInfrastructure(Dbt.CalcResultInfo aDbtObject)
        {
            // The object is created before the null check, and that is how a null record becomes
            // an empty object: every property keeps whatever the constructor gives it.
            var lInfra = new Infra.MobileAppCalcResultInfo();
            if (aDbtObject != null)
            {
                // Only these four fields are mapped. Any other property of the transfer object is
                // left as constructed.
                lInfra.Id = aDbtObject.Id;
                lInfra.DeploymentId = aDbtObject.DeploymentId;
                lInfra.SystemInfo = aDbtObject.SystemInfo;
                lInfra.ExceptionMessage = aDbtObject.ExceptionMessage;
            }
            return lInfra;
        }

        /// <summary>
        /// Id is not copied back, so the local record keeps its own key. A null source leaves the
        /// target untouched, but a null target with a non-null source throws.
        /// </summary>
        private static void UpdateDbtFromInfrastructureGenerated(Infra.MobileAppCalcResultInfo anInfrastructureObject, Dbt.CalcResultInfo dbtCalcResultInfo)
        {
            if (anInfrastructureObject != null)
            {
                // Values are assigned as they are, with no conversion or validation between the
                // two types.
                dbtCalcResultInfo.DeploymentId = anInfrastructureObject.DeploymentId;
                dbtCalcResultInfo.SystemInfo = anInfrastructureObject.SystemInfo;
                dbtCalcResultInfo.ExceptionMessage = anInfrastructureObject.ExceptionMessage;
            }
        }

        /// <summary>
        /// Maps just Id and ListId. No other member of the record reaches the transfer object
        /// through this overload.
        /// </summary>
        public static Infra.MobileAppChoiceList ToInfrastructure(Dbt.ChoiceList aDbtObject)
        {
            var lInfra = new Infra.MobileAppChoiceList();
            if (aDbtObject != null)
            {
                lInfra.Id = aDbtObject.Id;
                lInfra.ListId = aDbtObject.ListId;
            }
            return lInfra;
        }

        /// <summary>
        /// Every update overload skips Id for the same reason: the local primary key must survive
        /// the round trip.
        /// </summary>
        public static void UpdateDbtFromInfrastructure(Infra.MobileAppChoiceList anInfrastructureObject, Dbt.ChoiceList dbtChoiceList)
        {
            // This follows the same null rule as the calc result update. A null source does
            // nothing, and the target is dereferenced only when the source is non-null.
            if (anInfrastructureObject != null)
            {
                dbtChoiceList.ListId = anInfrastructureObject.ListId;
            }
        }

        /// <summary>
        /// Maps Id, Metka and DisplayText. The update overload below writes back the last two and
        /// keeps the local Id.
        /// </summary>
        public static Infra.MobileAppChoiceListEntry ToInfrastructure(Dbt.ChoiceListEntry aDbtObject)
        {
            var lInfra = new Infra.MobileAppChoiceListEntry();
            if (aDbtObject != null)
            {
                lInfra.Id = aDbtObject.Id;
                lInfra.Metka = aDbtObject.Metka;
                lInfra.DisplayText = aDbtObject.DisplayText;
            }
            return lInfra;
        }

        public static void UpdateDbtFromInfrastructure(Infra.MobileAppChoiceListEntry anInfrastructureObject, Dbt.ChoiceListEntry dbtChoiceListEntry)
        {
            if (anInfrastructureObject != null)
            {
                dbtChoiceListEntry.Metka = anInfrastructureObject.Metka;
                dbtChoiceListEntry.DisplayText = anInfrastructureObject.DisplayText;
            }
        }

        /// <summary>
        /// Level, Code, Message and ItemIds are assigned as they are. Nothing here checks that the
        /// ids in ItemIds exist locally.
        /// </summary>
        public static Infra.MobileAppError ToInfrastructure(Dbt.Error aDbtObject)
        {
            var lInfra = new Infra.MobileAppError();
            if (aDbtObject != null)
            {
                lInfra.Id = aDbtObject.Id;
                lInfra.Level = aDbtObject.Level;
                lInfra.Code = aDbtObject.Code;
                lInfra.Message = aDbtObject.Message;
                lInfra.ItemIds = aDbtObject.ItemIds;
            }
            return lInfra;
        }

        /// <summary>
        /// Overwrites all four error fields whenever the service sends an error object. A field the
        /// service leaves empty overwrites the local value too.
        /// </summary>
        public static void UpdateDbtFromInfrastructure(Infra.MobileAppError anInfrastructureObject, Dbt.Error dbtError)
        {
            if (anInfrastructureObject != null)
            {
                dbtError.Level = anInfrastructureObject.Level;
                dbtError.Code = anInfrastructureObject.Code;
                dbtError.Message = anInfrastructureObject.Message;
                dbtError.ItemIds = anInfrastructureObject.ItemIds;
            }
        }

        /// <summary>
        /// The manual Value, ValueAuto and the IsAuto flag all travel together. The converter does
        /// not pick between them, and a maintainer adding a field must keep both directions in
        /// step.
        /// </summary>
        public static Infra.MobileAppExpressionSimple ToInfrastructure(Dbt.ExpressionSimple aDbtObject)
        {
            var lInfra = new Infra.MobileAppExpressionSimple();
            if (aDbtObject != null)
            {
                lInfra.Id = aDbtObject.Id;
                lInfra.Value = aDbtObject.Value;
                lInfra.ValueAuto = aDbtObject.ValueAuto;
                lInfra.IsAuto = aDbtObject.IsAuto;
                lInfra.UnitId = aDbtObject.UnitId;
                // ValueRangeFrom and ValueRangeTo are copied without checking that From is not
                // above To.
                lInfra.ValueRangeFrom = aDbtObject.ValueRangeFrom;
                lInfra.ValueRangeTo = aDbtObject.ValueRangeTo;
                lInfra.SignificantDigitCount = aDbtObject.SignificantDigitCount;
            }
            return lInfra;
        }

        /// <summary>
        /// This is the update that the settings, room and room type updates call for each nested
        /// expression. A null local expression with a non-null service value throws here.
        /// </summary>
        public static void UpdateDbtFromInfrastructure(Infra.MobileAppExpressionSimple anInfrastructureObject, Dbt.ExpressionSimple dbtExpressionSimple)
        {
            if (anInfrastructureObject != null)
            {
                dbtExpressionSimple.Value = anInfrastructureObject.Value;
                dbtExpressionSimple.ValueAuto = anInfrastructureObject.ValueAuto;
                dbtExpressionSimple.IsAuto = anInfrastructureObject.IsAuto;
                dbtExpressionSimple.UnitId = anInfrastructureObject.UnitId;
                dbtExpressionSimple.ValueRangeFrom = anInfrastructureObject.ValueRangeFrom;
                dbtExpressionSimple.ValueRangeTo = anInfrastructureObject.ValueRangeTo;
                dbtExpressionSimple.SignificantDigitCount = anInfrastructureObject.SignificantDigitCount;
            }
        }

        /// <summary>
        /// Nested expression values are converted through the ExpressionSimple overload, so a null
        /// nested value becomes an empty object rather than null.
        /// </summary>
        public static Infra.MobileAppGeneralSettings ToInfrastructure(this Dbt.GeneralSettings aDbtObject)
        {
            // Declared as an extension method, so it can be called as settings.ToInfrastructure().
            // It is still a plain static call and needs no instance.
            var lInfra = new Infra.MobileAppGeneralSettings();
            if (aDbtObject != null)
            {
                lInfra.Id = aDbtObject.Id;
                lInfra.FloorSystem = aDbtObject.FloorSystem;
                lInfra.FloorPipe = aDbtObject.FloorPipe;
                lInfra.FloorSystemPlate = aDbtObject.FloorSystemPlate;
                lInfra.FloorSystemPlateIsAuto = aDbtObject.FloorSystemPlateIsAuto;
                lInfra.Manifold = aDbtObject.Manifold;
                lInfra.ControlSystem = aDbtObject.ControlSystem;
                lInfra.RoomThermostat = aDbtObject.RoomThermostat;
                lInfra.Covering = aDbtObject.Covering;
                // These nested conversions are never null, even when the local property is. The
                // service therefore always gets an expression object for each of the seven nested
                // values.
                lInfra.CoveringResistanceFloor = ToInfrastructure(aDbtObject.CoveringResistanceFloor);
                lInfra.SupplyTemperature = ToInfrastructure(aDbtObject.SupplyTemperature);
                // PipeSpacing, its unit and its auto flag are assigned directly and do not go
                // through any converter in this class.
                lInfra.PipeSpacing = aDbtObject.PipeSpacing;
                lInfra.PipeSpacingUnit = aDbtObject.PipeSpacingUnit;
                lInfra.PipeSpacingIsAuto = aDbtObject.PipeSpacingIsAuto;
                lInfra.HeatLossCoef = ToInfrastructure(aDbtObject.HeatLossCoef);
                lInfra.HeatLossCorrectionForPeripheralLevels = ToInfrastructure(aDbtObject.HeatLossCorrectionForPeripheralLevels);
                lInfra.TExternal = ToInfrastructure(aDbtObject.TExternal);
                lInfra.TGround = ToInfrastructure(aDbtObject.TGround);
                lInfra.ManifoldCabinet = aDbtObject.ManifoldCabinet;
                lInfra.Screed = aDbtObject.Screed;
                lInfra.ManifoldSet = aDbtObject.ManifoldSet;
                lInfra.MaxWorkingLoad = ToInfrastructure(aDbtObject.MaxWorkingLoad);
                lInfra.FooterTextProject = aDbtObject.FooterTextProject;
                lInfra.NiePokazujSystemowAutomatykiZKataloguInnegoNizRozdzielacz = aDbtObject.NiePokazujSystemowAutomatykiZKataloguInnegoNizRozdzielacz;
            }
            return lInfra;
        }

        /// <summary>
        /// Scalars are assigned before the nested expressions are updated. Each nested update
        /// writes into the existing local expression object, which must be non-null whenever the
        /// service sends that value.
        /// </summary>
        public static void UpdateDbtFromInfrastructure(Infra.MobileAppGeneralSettings anInfrastructureObject, Dbt.GeneralSettings dbtGeneralSettings)
        {
            if (anInfrastructureObject != null)
            {
                // The scalar fields are written one by one, so a field the service leaves at its
                // default overwrites the local value.
                dbtGeneralSettings.FloorSystem = anInfrastructureObject.FloorSystem;
                dbtGeneralSettings.FloorPipe = anInfrastructureObject.FloorPipe;
                dbtGeneralSettings.FloorSystemPlate = anInfrastructureObject.FloorSystemPlate;
                dbtGeneralSettings.FloorSystemPlateIsAuto = anInfrastructureObject.FloorSystemPlateIsAuto;
                dbtGeneralSettings.Manifold = anInfrastructureObject.Manifold;
                dbtGeneralSettings.ControlSystem = anInfrastructureObject.ControlSystem;
                dbtGeneralSettings.RoomThermostat = anInfrastructureObject.RoomThermostat;
                dbtGeneralSettings.Covering = anInfrastructureObject.Covering;
                dbtGeneralSettings.PipeSpacing = anInfrastructureObject.PipeSpacing;
                dbtGeneralSettings.PipeSpacingUnit = anInfrastructureObject.PipeSpacingUnit;
                dbtGeneralSettings.PipeSpacingIsAuto = anInfrastructureObject.PipeSpacingIsAuto;
                dbtGeneralSettings.ManifoldCabinet = anInfrastructureObject.ManifoldCabinet;
                dbtGeneralSettings.Screed = anInfrastructureObject.Screed;
                dbtGeneralSettings.ManifoldSet = anInfrastructureObject.ManifoldSet;
                dbtGeneralSettings.FooterTextProject = anInfrastructureObject.FooterTextProject;
                dbtGeneralSettings.NiePokazujSystemowAutomatykiZKataloguInnegoNizRozdzielacz = anInfrastructureObject.NiePokazujSystemowAutomatykiZKataloguInnegoNizRozdzielacz;
                // If one of these nested calls throws, the scalars above and any earlier nested
                // values have already been changed on dbtGeneralSettings.
                UpdateDbtFromInfrastructure(anInfrastructureObject.CoveringResistanceFloor, dbtGeneralSettings.CoveringResistanceFloor);
                UpdateDbtFromInfrastructure(anInfrastructureObject.SupplyTemperature, dbtGeneralSettings.SupplyTemperature);
                UpdateDbtFromInfrastructure(anInfrastructureObject.HeatLossCoef, dbtGeneralSettings.HeatLossCoef);
                UpdateDbtFromInfrastructure(anInfrastructureObject.HeatLossCorrectionForPeripheralLevels, dbtGeneralSettings.HeatLossCorrectionForPeripheralLevels);
                UpdateDbtFromInfrastructure(anInfrastructureObject.TExternal, dbtGeneralSettings.TExternal);
                UpdateDbtFromInfrastructure(anInfrastructureObject.TGround, dbtGeneralSettings.TGround);
                UpdateDbtFromInfrastructure(anInfrastructureObject.MaxWorkingLoad, dbtGeneralSettings.MaxWorkingLoad);
            }
        }

        /// <summary>
        /// Each choice has a pair, Type with TypeAuto and Cabinet with CabinetAuto. Both parts of
        /// each pair are sent, together with Name and the X and Y position.
        /// </summary>
        public static Infra.MobileAppManifold ToInfrastructure(Dbt.Manifold aDbtObject)
        {
            var lInfra = new Infra.MobileAppManifold();
            if (aDbtObject != null)
            {
                lInfra.Id = aDbtObject.Id;
                lInfra.Type = aDbtObject.Type;
                lInfra.TypeAuto = aDbtObject.TypeAuto;
                lInfra.Cabinet = aDbtObject.Cabinet;
                lInfra.CabinetAuto = aDbtObject.CabinetAuto;
                lInfra.Name = aDbtObject.Name;
                lInfra.X = aDbtObject.X;
                lInfra.Y = aDbtObject.Y;
            }
            return lInfra;
        }

        /// <summary>
        /// The update writes the same seven fields back and leaves the local Id alone.
        /// </summary>
        public static void UpdateDbtFromInfrastructure(Infra.MobileAppManifold anInfrastructureObject, Dbt.Manifold dbtManifold)
        {
            if (anInfrastructureObject != null)
            {
                dbtManifold.Type = anInfrastructureObject.Type;
                dbtManifold.TypeAuto = anInfrastructureObject.TypeAuto;
                dbtManifold.Cabinet = anInfrastructureObject.Cabinet;
                dbtManifold.CabinetAuto = anInfrastructureObject.CabinetAuto;
                dbtManifold.Name = anInfrastructureObject.Name;
                dbtManifold.X = anInfrastructureObject.X;
                dbtManifold.Y = anInfrastructureObject.Y;
            }
        }

        /// <summary>
        /// Maps the spacing value, its name, the system it belongs to and the default selection
        /// flag.
        /// </summary>
        public static Infra.MobileAppPipeSpacing ToInfrastructure(Dbt.PipeSpacing aDbtObject)
        {
            var lInfra = new Infra.MobileAppPipeSpacing();
            if (aDbtObject != null)
            {
                lInfra.Id = aDbtObject.Id;
                lInfra.Value = aDbtObject.Value;
                lInfra.Name = aDbtObject.Name;
                lInfra.ForSystem = aDbtObject.ForSystem;
                lInfra.IsSelectedByDefault = aDbtObject.IsSelectedByDefault;
            }
            return lInfra;
        }

        /// <summary>
        /// Callers reach this through the public overload that takes a project id. That overload
        /// runs this copy first and then sets ProjectId.
        /// </summary>
        private static void UpdateDbtFromInfrastructureGenerated(Infra.MobileAppPipeSpacing anInfrastructureObject, Dbt.PipeSpacing dbtPipeSpacing)
        {
            if (anInfrastructureObject != null)
            {
                dbtPipeSpacing.Value = anInfrastructureObject.Value;
                dbtPipeSpacing.Name = anInfrastructureObject.Name;
                dbtPipeSpacing.ForSystem = anInfrastructureObject.ForSystem;
                dbtPipeSpacing.IsSelectedByDefault = anInfrastructureObject.IsSelectedByDefault;
            }
        }

        /// <summary>
        /// Private because callers need the public overload, which adds application, OS and debug
        /// data.
        /// </summary>
        private static Infra.MobileAppProject ToInfrastructureGenerated(Dbt.Project aDbtObject)
        {
            // Only three fields are mapped. The public overload then adds application, OS, culture
            // and template data.
            var lInfra = new Infra.MobileAppProject();
            if (aDbtObject != null)
            {
                lInfra.Id = aDbtObject.Id;
                lInfra.ProjectId = aDbtObject.ProjectId;
                // This copy of the record's PacketCode is always replaced by the public overload,
                // which takes the code from debug settings or static project data.
                lInfra.PacketCode = aDbtObject.PacketCode;
            }
            return lInfra;
        }

        /// <summary>
        /// PacketCode is written back from the service, so whichever code was sent or changed by
        /// the service ends up stored on the record.
        /// </summary>
        public static void UpdateDbtFromInfrastructure(Infra.MobileAppProject anInfrastructureObject, Dbt.Project dbtProject)
        {
            if (anInfrastructureObject != null)
            {
                dbtProject.ProjectId = anInfrastructureObject.ProjectId;
                dbtProject.PacketCode = anInfrastructureObject.PacketCode;
            }
        }

        /// <summary>
        /// Maps the record's own contact and address fields. Designer details and the partner email
        /// come from the public overload.
        /// </summary>
        private static Infra.MobileAppProjectData ToInfrastructureGenerated(Dbt.ProjectData aDbtObject)
        {
            var lInfra = new Infra.MobileAppProjectData();
            if (aDbtObject != null)
            {
                lInfra.Id = aDbtObject.Id;
                lInfra.ProjectName = aDbtObject.ProjectName;
                lInfra.ClientEmail = aDbtObject.ClientEmail;
                lInfra.AdditionalEmail1 = aDbtObject.AdditionalEmail1;
                lInfra.AdditionalEmail2 = aDbtObject.AdditionalEmail2;
                lInfra.Street = aDbtObject.Street;
                lInfra.City = aDbtObject.City;
                lInfra.PostalCode = aDbtObject.PostalCode;
            }
            return lInfra;
        }

        /// <summary>
        /// Only the record's own seven fields are written back. Designer fields and PartnerEmail,
        /// which the public overload adds, are never stored on the record.
        /// </summary>
        public static void UpdateDbtFromInfrastructure(Infra.MobileAppProjectData anInfrastructureObject, Dbt.ProjectData dbtProjectData)
        {
            if (anInfrastructureObject != null)
            {
                dbtProjectData.ProjectName = anInfrastructureObject.ProjectName;
                dbtProjectData.ClientEmail = anInfrastructureObject.ClientEmail;
                dbtProjectData.AdditionalEmail1 = anInfrastructureObject.AdditionalEmail1;
                dbtProjectData.AdditionalEmail2 = anInfrastructureObject.AdditionalEmail2;
                dbtProjectData.Street = anInfrastructureObject.Street;
                dbtProjectData.City = anInfrastructureObject.City;
                dbtProjectData.PostalCode = anInfrastructureObject.PostalCode;
            }
        }

        /// <summary>
        /// Only Id and the file name are sent. ResultFileType and ResultFileBytes on the record are
        /// not included in the transfer object.
        /// </summary>
        public static Infra.MobileAppResultsFileInfo ToInfrastructure(Dbt.ResultsFileInfo aDbtObject)
        {
            var lInfra = new Infra.MobileAppResultsFileInfo();
            if (aDbtObject != null)
            {
                lInfra.Id = aDbtObject.Id;
                lInfra.ResultFileName = aDbtObject.ResultFileName;
            }
            return lInfra;
        }

        /// <summary>
        /// Copies the file name alone. The public wrapper then sets the file type, ProjectId and
        /// the file bytes.
        /// </summary>
        private static void UpdateDbtFromInfrastructureGenerated(Infra.MobileAppResultsFileInfo anInfrastructureObject, Dbt.ResultsFileInfo dbtResultsFileInfo)
        {
            if (anInfrastructureObject != null)
            {
                dbtResultsFileInfo.ResultFileName = anInfrastructureObject.ResultFileName;
            }
        }

        /// <summary>
        /// Private; the public overload adds the room type key and the selected manifold id.
        /// </summary>
        private static Infra.MobileAppRoom ToInfrastructureGenerated(Dbt.Room aDbtObject)
        {
            // Six nested expressions go through the expression converter: area, temperature,
            // temperature below, required heat output, covering resistance and Tppmax. Each
            // becomes an empty object when missing.
            var lInfra = new Infra.MobileAppRoom();
            if (aDbtObject != null)
            {
                lInfra.Id = aDbtObject.Id;
                lInfra.Area = ToInfrastructure(aDbtObject.Area);
                lInfra.Description = aDbtObject.Description;
                lInfra.Temperature = ToInfrastructure(aDbtObject.Temperature);
                lInfra.TemperatureBelow = ToInfrastructure(aDbtObject.TemperatureBelow);
                // PipeSpacing here is assigned directly, like the settings value, and is not
                // converted as a pipe spacing record.
                lInfra.PipeSpacing = aDbtObject.PipeSpacing;
                lInfra.IsPipeSpacingAuto = aDbtObject.IsPipeSpacingAuto;
                lInfra.ReqHeatOutput = ToInfrastructure(aDbtObject.ReqHeatOutput);
                lInfra.HasUnderFloorSystem = aDbtObject.HasUnderFloorSystem;
                lInfra.IsCoveringAuto = aDbtObject.IsCoveringAuto;
                lInfra.Covering = aDbtObject.Covering;
                lInfra.CoveringResistanceFloor = ToInfrastructure(aDbtObject.CoveringResistanceFloor);
                lInfra.Tppmax = ToInfrastructure(aDbtObject.Tppmax);
                // This copy of the key is replaced by the public overload whenever the room is
                // non-null.
                lInfra.RoomTypeDefinitionKey = aDbtObject.RoomTypeDefinitionKey;
                // TypPG travels as an int and is cast back to the enum on update. Enum member
                // values must stay stable between app and service.
                lInfra.TypPG = (int)aDbtObject.TypPG;
                lInfra.ManifoldNotAuto = aDbtObject.ManifoldNotAuto;
                lInfra.OdstepUkladaniaPG = aDbtObject.OdstepUkladaniaPG;
                lInfra.IloscPG = aDbtObject.IloscPG;
                // Name and the X and Y position are mapped the same way as for manifolds.
                lInfra.Name = aDbtObject.Name;
                lInfra.X = aDbtObject.X;
                lInfra.Y = aDbtObject.Y;
            }
            return lInfra;
        }

        public static void UpdateDbtFromInfrastructure(Infra.MobileAppRoom anInfrastructureObject, Dbt.Room dbtRoom)
        {
            if (anInfrastructureObject != null)
            {
                // The manifold link is one-way. SelectedManifoldForPGId is sent but never read
                // back, so dbtRoom.ManifoldId keeps its value.
                dbtRoom.Description = anInfrastructureObject.Description;
                dbtRoom.PipeSpacing = anInfrastructureObject.PipeSpacing;
                dbtRoom.IsPipeSpacingAuto = anInfrastructureObject.IsPipeSpacingAuto;
                dbtRoom.HasUnderFloorSystem = anInfrastructureObject.HasUnderFloorSystem;
                dbtRoom.IsCoveringAuto = anInfrastructureObject.IsCoveringAuto;
                dbtRoom.Covering = anInfrastructureObject.Covering;
                // The key written back here is whatever the service returns, which on the way out
                // came from the room type rather than the room.
                dbtRoom.RoomTypeDefinitionKey = anInfrastructureObject.RoomTypeDefinitionKey;
                // The cast accepts any int, including values with no named enum member.
                dbtRoom.TypPG = (Dbt.TypPG)anInfrastructureObject.TypPG;
                dbtRoom.ManifoldNotAuto = anInfrastructureObject.ManifoldNotAuto;
                dbtRoom.OdstepUkladaniaPG = anInfrastructureObject.OdstepUkladaniaPG;
                dbtRoom.IloscPG = anInfrastructureObject.IloscPG;
                dbtRoom.Name = anInfrastructureObject.Name;
                dbtRoom.X = anInfrastructureObject.X;
                dbtRoom.Y = anInfrastructureObject.Y;
                // As with the settings, the scalars are written first. Each nested update needs
                // the matching local expression to exist when the service sends a value.
                UpdateDbtFromInfrastructure(anInfrastructureObject.Area, dbtRoom.Area);
                UpdateDbtFromInfrastructure(anInfrastructureObject.Temperature, dbtRoom.Temperature);
                UpdateDbtFromInfrastructure(anInfrastructureObject.TemperatureBelow, dbtRoom.TemperatureBelow);
                UpdateDbtFromInfrastructure(anInfrastructureObject.ReqHeatOutput, dbtRoom.ReqHeatOutput);
                UpdateDbtFromInfrastructure(anInfrastructureObject.CoveringResistanceFloor, dbtRoom.CoveringResistanceFloor);
                UpdateDbtFromInfrastructure(anInfrastructureObject.Tppmax, dbtRoom.Tppmax);
            }
        }

        /// <summary>
        /// Two nested expressions, CoveringResistanceFloor and WskPowMocyOgrz, are converted. The
        /// other fields are copied as they are.
        /// </summary>
        public static Infra.MobileAppRoomType ToInfrastructure(Dbt.RoomType aDbtObject)
        {
            var lInfra = new Infra.MobileAppRoomType();
            if (aDbtObject != null)
            {
                lInfra.Id = aDbtObject.Id;
                lInfra.Name = aDbtObject.Name;
                lInfra.DefaultTemperature = aDbtObject.DefaultTemperature;
                lInfra.IsOther = aDbtObject.IsOther;
                lInfra.Covering = aDbtObject.Covering;
                lInfra.CoveringResistanceFloor = ToInfrastructure(aDbtObject.CoveringResistanceFloor);
                lInfra.WskPowMocyOgrz = ToInfrastructure(aDbtObject.WskPowMocyOgrz);
                lInfra.RoomTypeDefinitionKey = aDbtObject.RoomTypeDefinitionKey;
                lInfra.NumerPorzadkowy = aDbtObject.NumerPorzadkowy;
            }
            return lInfra;
        }

        /// <summary>
        /// The public overload with a project id wraps this copy and then binds the room type to
        /// the project.
        /// </summary>
        private static void UpdateDbtFromInfrastructureGenerated(Infra.MobileAppRoomType anInfrastructureObject, Dbt.RoomType dbtRoomType)
        {
            if (anInfrastructureObject != null)
            {
                // NumerPorzadkowy and the definition key are overwritten like the other scalars.
                // Nested expressions follow after them.
                dbtRoomType.Name = anInfrastructureObject.Name;
                dbtRoomType.DefaultTemperature = anInfrastructureObject.DefaultTemperature;
                dbtRoomType.IsOther = anInfrastructureObject.IsOther;
                dbtRoomType.Covering = anInfrastructureObject.Covering;
                dbtRoomType.RoomTypeDefinitionKey = anInfrastructureObject.RoomTypeDefinitionKey;
                dbtRoomType.NumerPorzadkowy = anInfrastructureObject.NumerPorzadkowy;
                UpdateDbtFromInfrastructure(anInfrastructureObject.CoveringResistanceFloor, dbtRoomType.CoveringResistanceFloor);
                UpdateDbtFromInfrastructure(anInfrastructureObject.WskPowMocyOgrz, dbtRoomType.WskPowMocyOgrz);
            }
        }

        /// <summary>
        /// Private; the public overload fills in rooms and manifolds from the unit of work.
        /// </summary>
        private static Infra.MobileAppStorey ToInfrastructureGenerated(Dbt.Storey aDbtObject)
        {
            // Only the storey's own fields are mapped here. Rooms and Manifolds stay unset until
            // the public overload fills them from the unit of work.
            var lInfra = new Infra.MobileAppStorey();
            if (aDbtObject != null)
            {
                lInfra.Id = aDbtObject.Id;
                lInfra.Name = aDbtObject.Name;
                lInfra.Description = aDbtObject.Description;
                lInfra.UnderlayWidthWorld = aDbtObject.UnderlayWidthWorld;
                lInfra.UnderlayHeightWorld = aDbtObject.UnderlayHeightWorld;
                lInfra.UnderlayCenterXWorld = aDbtObject.UnderlayCenterXWorld;
                lInfra.UnderlayCenterYWorld = aDbtObject.UnderlayCenterYWorld;
                lInfra.IsBelowGround = aDbtObject.IsBelowGround;
                lInfra.LastRoomId = aDbtObject.LastRoomId;
            }
            return lInfra;
        }

        /// <summary>
        /// Rooms and manifolds are not touched. Only the storey's own scalar fields are written
        /// back.
        /// </summary>
        public static void UpdateDbtFromInfrastructure(Infra.MobileAppStorey anInfrastructureObject, Dbt.Storey dbtStorey)
        {
            if (anInfrastructureObject != null)
            {
                dbtStorey.Name = anInfrastructureObject.Name;
                dbtStorey.Description = anInfrastructureObject.Description;
                dbtStorey.UnderlayWidthWorld = anInfrastructureObject.UnderlayWidthWorld;
                dbtStorey.UnderlayHeightWorld = anInfrastructureObject.UnderlayHeightWorld;
                dbtStorey.UnderlayCenterXWorld = anInfrastructureObject.UnderlayCenterXWorld;
                dbtStorey.UnderlayCenterYWorld = anInfrastructureObject.UnderlayCenterYWorld;
                dbtStorey.IsBelowGround = anInfrastructureObject.IsBelowGround;
                dbtStorey.LastRoomId = anInfrastructureObject.LastRoomId;
            }
        }

        /// <summary>
        /// The generated converter never returns null, so the null check always passes.
        /// aDebugSettings and aStaticProjectData must be non-null or this throws.
        /// </summary>
        public static Infra.MobileAppProject ToInfrastructure(this Dbt.Project aDbtObject, MainModule.DebugSettings aDebugSettings, Dbt.StaticProjectData aStaticProjectData,
            string aCurrentCultureInfoName, string aOSName, string aOSVersion)
        {
            // The project record may be null. The generated converter then gives an empty object,
            // which is still filled with the settings and environment values below.
            var lInfra = ToInfrastructureGenerated(aDbtObject);
            if (lInfra != null)
            {
                // TemplateIndex always comes from the debug settings, whatever the project record
                // holds.
                lInfra.TemplateIndex = aDebugSettings.ProjectTemplateIndex;
                // A positive debug packet code overrides the stored one. Zero or a negative value
                // falls back to aStaticProjectData.PacketCode.
                lInfra.PacketCode = aDebugSettings.PacketCode > 0 ? aDebugSettings.PacketCode : aStaticProjectData.PacketCode;
                lInfra.ApplicationName = aStaticProjectData.ApplicationName;
                lInfra.ApplicationVersion = aStaticProjectData.ApplicationVersion;
                lInfra.ApplicationPublicationID = aStaticProjectData.ApplicationPublicationID;
                // The OS name, OS version and culture name are taken from the caller as they are,
                // and none of them is checked for null or empty.
                lInfra.OSName = aOSName;
                lInfra.OSVersion = aOSVersion;
                lInfra.AppCountrySetting = aCurrentCultureInfoName;
            }
            return lInfra;
        }

        /// <summary>
        /// The designer fields stay unset when aStaticProjectData is null. PartnerEmail is always
        /// written, even if it is null.
        /// </summary>
        public static Infra.MobileAppProjectData ToInfrastructure(this Dbt.ProjectData aDbtObject, Dbt.StaticProjectData aStaticProjectData, string aPartnerEmail)
        {
            // The generated converter never returns null, so the dereferences below are safe from
            // that side even when aDbtObject is null.
            var lInfra = ToInfrastructureGenerated(aDbtObject);
            if (aStaticProjectData != null)
            {
                lInfra.DesignerEmailAddresses = aStaticProjectData.DesignerEmailAddresses;
                lInfra.DesignerData = aStaticProjectData.DesignerData;
                lInfra.DesignerFirstName = aStaticProjectData.FirstName;
                lInfra.DesignerUserID = aStaticProjectData.UserID;
                lInfra.DesignerCompany = aStaticProjectData.Company;
                lInfra.DesignerStreet = aStaticProjectData.Street;
                lInfra.DesignerPostalCode = aStaticProjectData.PostalCode;
                lInfra.DesignerCity = aStaticProjectData.City;
                lInfra.DesignerPhone = aStaticProjectData.Phone;
            }
            // This line runs outside the null check, so a null aPartnerEmail overwrites the
            // property with null.
            lInfra.PartnerEmail = aPartnerEmail;
            return lInfra;
        }

        /// <summary>
        /// Sets ProjectId after the copy so the record is bound to the local project. The id is set
        /// even when the service object is null.
        /// </summary>
        public static void UpdateDbtFromInfrastructure(Infra.MobileAppRoomType anInfrastructureObject, int aProjectId, Dbt.RoomType aDbtRoomType)
        {
            // The copy runs before the null check. A null target with a non-null source throws
            // inside the copy, and a null target with a null source does nothing.
            UpdateDbtFromInfrastructureGenerated(anInfrastructureObject, aDbtRoomType);
            if (aDbtRoomType != null)
            {
                // The project id is passed in by the caller because the service object carries no
                // local project id to copy.
                aDbtRoomType.ProjectId = aProjectId;
            }
        }

        /// <summary>
        /// Same binding as for room types: ProjectId is assigned whenever the target exists,
        /// whatever the source.
        /// </summary>
        public static void UpdateDbtFromInfrastructure(Infra.MobileAppPipeSpacing anInfrastructureObject, int aProjectId, Dbt.PipeSpacing aPipeSpacing)
        {
            // The order and null cases are the same as for room types: the copy first, then the
            // binding to the project.
            UpdateDbtFromInfrastructureGenerated(anInfrastructureObject, aPipeSpacing);
            if (aPipeSpacing != null)
            {
                aPipeSpacing.ProjectId = aProjectId;
            }
        }

        /// <summary>
        /// The room type's key overrides the one copied from the room itself, so roomType must be
        /// non-null whenever aDbtObject is.
        /// </summary>
        public static Infra.MobileAppRoom ToInfrastructure(Dbt.Room aDbtObject, Dbt.RoomType roomType)
        {
            // For a null room, the empty object is returned and roomType is never read, so a null
            // room type is then harmless.
            var lInfra = ToInfrastructureGenerated(aDbtObject);
            if (aDbtObject != null)
            {
                lInfra.RoomTypeDefinitionKey = roomType.RoomTypeDefinitionKey;
                // The service gets the manifold link through SelectedManifoldForPGId, which is
                // filled only here and not in the generated converter.
                lInfra.SelectedManifoldForPGId = aDbtObject.ManifoldId;
            }
            return lInfra;
        }

        public static void UpdateDbtFromInfrastructure(Infra.MobileAppCalcResultInfo anInfrastructureObject, int aProjectId, Dbt.CalcResultInfo dbtCalcResultInfo)
        {
            // Copies deployment, system info and exception message first, then binds the record to
            // the local project.
            UpdateDbtFromInfrastructureGenerated(anInfrastructureObject, dbtCalcResultInfo);
            if (dbtCalcResultInfo != null)
            {
                dbtCalcResultInfo.ProjectId = aProjectId;
            }
        }

        /// <summary>
        /// The whole stream is read into memory and stored on the record. aFileStream must be
        /// non-null whenever aResultsFileInfo is.
        /// </summary>
        public static void UpdateDbtFromInfrastructure(Infra.MobileAppResultsFileInfo anInfrastructureObject, int aProjectId, Dbt.ResultFileType aResultFileType, Stream aFileStream, Dbt.ResultsFileInfo aResultsFileInfo)
        {
            // Only the file name comes from the service object. The file type and the content come
            // from the other arguments.
            UpdateDbtFromInfrastructureGenerated(anInfrastructureObject, aResultsFileInfo);
            if (aResultsFileInfo != null)
            {
                // The file type is taken from the argument, because the transfer object sent out
                // did not include it.
                aResultsFileInfo.ResultFileType = aResultFileType;
                aResultsFileInfo.ProjectId = aProjectId;
                // Reads from the stream's current position as ToByteArray implements it, so a
                // stream already read to the end may give fewer bytes.
                aResultsFileInfo.ResultFileBytes = aFileStream.ToByteArray();
            }
        }

        /// <summary>
        /// Builds a storey with its rooms and manifolds. aDbtObject must be non-null here, because
        /// its Id is read without a check.
        /// </summary>
        public static Infra.MobileAppStorey ToInfrastructure(this Dbt.Storey aDbtObject, Dbt.UnitOfWorkForSmart aUnitOfWorkForSmart)
        {
            // The storey record is passed to the generated converter, which accepts null, but the
            // room query below reads aDbtObject.Id.
            var lInfra = ToInfrastructureGenerated(aDbtObject);
            if (lInfra != null)
            {
                // The query is materialised once so the array length matches the number of items
                // written. Two rooms give an array of length 2, filled at indexes 0 and 1.
                var lAppRooms = aUnitOfWorkForSmart.GetAllRoomsForStorey(aDbtObject.Id).ToArray();
                // The array is sized from the materialised rooms, so zero rooms give an empty
                // array, not null.
                Infra.MobileAppRoom[] lAppRoomsArray = new Infra.MobileAppRoom[lAppRooms.Length];
                // The counter i is shared by both loops and is reset before the manifold loop.
                int i = 0;
                foreach (var lAppRoom in lAppRooms)
                {
                    // Each room's type is looked up by RoomTypeId. A lookup that returns null
                    // makes the room overload throw.
                    lAppRoomsArray[i++] = ToInfrastructure(lAppRoom, aUnitOfWorkForSmart.GetRoomTypeById(lAppRoom.RoomTypeId));
                }
                // Rooms are set before manifolds. Both come from separate queries on the same unit
                // of work.
                lInfra.Rooms = lAppRoomsArray;

                // Manifolds are converted without extra context, in the order the unit of work
                // returns them.
                var lAppManifolds = aUnitOfWorkForSmart.GetAllManifoldsForStorey(aDbtObject.Id).ToArray();
                // The same pattern as for rooms: materialise, size the array, then fill it in
                // order.
                Infra.MobileAppManifold[] lAppManifoldsArray = new Infra.MobileAppManifold[lAppManifolds.Length];
                // Without this reset, the manifold writes would start at the room count. With two
                // rooms and one manifold, the first write would hit index 2 of a one-element array
                // and throw.
                i = 0;
                foreach (var lAppManifold in lAppManifolds)
                {
                    lAppManifoldsArray[i++] = ToInfrastructure(lAppManifold);
                }
                // As with rooms, a storey with no manifolds gets an empty array.
                lInfra.Manifolds = lAppManifoldsArray;
            }
            return lInfra;
        }
    }
}
