using System.Collections.Generic;
using System.ComponentModel;

namespace VDConstants
{
    /// <summary>
    /// Constants used in VinciViewer
    /// </summary>
    public static class Constants
    {   
        /// <summary>
        /// Debug path keyname.
        /// </summary>
        public const string OneWayPathKeyname = "Direction_";

        /// <summary>
        /// Time taken by each frame, in milliseconds.
        /// </summary>
        public const float FrameTimeInMs = 16.0f;

        /// <summary>
        /// Time in ms to fly new camera transform with animation
        /// </summary>
        public const int TimeToFlyCameraPosition = 2000;

        /// <summary>
        /// Time in ms to fly camera target transform with animation
        /// </summary>
        public const int TimeToFlyCameraTarget = 2000;
        
        /// <summary>
        /// Time in ms to register a mouseDown as a click, if has higher time has been a "Drag"
        /// Espezially useful for the OnClick Event
        /// </summary>
        public const int MouseDownRegisterMinimumTime = 50;

        /// <summary>
        /// Delay before register mouse Up event after a mouse down.
        /// </summary>
        public const int MouseReleaseDelay = 100;

        /// <summary>
        /// Days to keep if an object don't be use
        /// </summary>
        public const int HotListDaysToKeep = 30;

        /// <summary>
        /// Speed factor to dezoom and zoom using multitouch.
        /// </summary>
        public const float MultiTouchZoomSpeedFactor = 4.0f;

        /// <summary>
        /// Threshold to perform a zoom using multitouch.
        /// </summary>
        public const int MultiTouchZoomThreshold = 2;

        /// <summary>
        /// Speed factor to rotate using multitouch.
        /// </summary>
        public const float MultiTouchRotateSpeedFactor = 3.0f;

        /// <summary>
        /// Threshold to perform a rotate using multitouch.
        /// </summary>
        public const float MultiTouchRotateThreshold = 0.025f;
        
        /// <summary>
        /// Speed movement when drag map
        /// </summary>
        public const float MapDragSpeedFactor = 0.3f;
        
        #region Kiosk

        /// <summary>
        /// Kiosk model id
        /// </summary>
        public const int KioskModel = 0;
        
        /// <summary>
        /// Types of Kiosk models
        /// </summary>
        public enum KioskModelTypes 
        {
            /// <summary>
            /// No kiosk attached to this vilage / building.
            /// </summary>
            NoModel = -1,
            /// <summary>
            /// A I Radial
            /// </summary>
            ShapedLikeAnI = 0,
            /// <summary>
            /// Cocotte
            /// </summary>
            Cocotte,
        }

        /// <summary>
        /// Rotation speed of Kiosk
        /// </summary>
        public const float KioskRotationSpeed = 0.05f;
        
        #endregion Kiosk

        #region YouAreHere

        /// <summary>
        /// Rotation speed of YouAreHere
        /// </summary>
        public const float YouAreHereRotationSpeed = -0.025f;

        #endregion YouAreHere

        #region Interactivity

        /// <summary>
        /// Focus animation time.
        /// </summary>
        public const float SelectedElementAnimationTime = 1000.0f;

        /// <summary>
        /// Distance for the focus animation.
        /// </summary>
        public const float SelectedElementAnimationDistance = 2.0f;
        
        #endregion Interactivity
        
        #region FlyTo

        /// <summary>
        /// Minimum speed animation.
        /// </summary>
        public const float SpeedAnimationMin = 1.8f;

        /// <summary>
        /// Acceleration for the fly-to acceleration curve.
        /// </summary>
        public const float SpeepAnimationAcceleration = 0.005f;

        #endregion FlyTo

     
        #region MainCamera

        /// <summary>
        /// Field of view of the camera (in radian).
        /// </summary>
        public const float CameraViewAngle = 45f * ((float)System.Math.PI / 180f);

        /// <summary>
        /// Near plane distance of the camera frustum.
        /// </summary>
        public const float CameraNearPlaneDistance = 0.5f;

        /// <summary>
        /// Far plane distance of the camera frustum.
        /// </summary>
        public const float CameraFarPlaneDistance = 2000f;

        /// <summary>
        /// Horizontal speed of the camera when moving the map with one finger.
        /// </summary>
        public const float CameraHorizontalSpeed = 1f;

        /// <summary>
        /// Vertical speed of the camera when moving the map with one finger.
        /// </summary>
        public const float CameraVerticalSpeed = 1.4f;

        /// <summary>
        /// Zoom speed of the camera.
        /// </summary>
        public const float CameraZoomSpeed = 1.4f;

        /// <summary>
        /// Rotation time of one revolution of the camera, in seconds.
        /// </summary>
        public const float CameraRotationPeriod = 5f;
        
        /// <summary>
        /// Rotation speed of the camera (in radian).
        /// </summary>
        public const float CameraRotationSpeed = 0.02094395f;

        // -- Shouldn't be used. Use GfxKiosk.DefaultTargetDistance instead.
        /// <summary>
        /// Default distance between the position and target of the camera at the Kiosk's position. 
        /// </summary>
        public const int CameraDefaultKioskPositionDistance = 90;

        /// <summary>
        /// Angle for the path of the camera from (DefaultTargetDistance to FloorHeight + 100) when the floor camera is activated.
        /// </summary>
        public const float CameraPathAngle = 30f * ((float)System.Math.PI / 180f);

        // -- Shouldn't be used. Use GfxKiosk.DefaultZoomMinimumDistanceFromFloor instead.
        // CameraMinimumDistanceFromFloor is the default zoom out distance of the camera.
        public const float CameraDefaultMinimumDistanceFromFloor = 40f;

        // -- Shouldn't be used. Use GfxKiosk.ZoomMinDistanceFromFloor instead.
        /// <summary>
        /// Minimum zoom in distance of the camera.
        /// </summary>
        public const float CameraMinZoomDistanceFromFloor = 20f;

        // -- Shouldn't be used. Use GfxKiosk.ZoomMaxDistanceFromFloor instead.
        /// <summary>
        /// Maximum zoom out distance of the camera.
        /// </summary>
        public const float CameraMaxZoomDistanceFromFloor = 400f;
        
        #endregion MainCamera

        #region Gfx Constants
        
        /// <summary>
        /// Magic number for the bathisphere manipulation, decreased 16% to better fit with the screen borders.
        /// </summary>
        public const float BatharsysManipulationMagicNumber = 0.72f;
        
        /// <summary>
        /// Initial magic number.
        /// </summary>
        public const float BatharsysInitialMagicNumber = 0.5f;

        /// <summary>
        /// Default scale value for building, floors, topics, nodes and paths
        /// </summary>
        public const float DefaultBoundingSphereScale = 1f;

        /// <summary>
        /// Default value for camera initial vector magnitude multiplier.
        /// </summary>
        public const float DefaultCameraInitialVectorMagnitudeMultiplier = BatharsysInitialMagicNumber;

        /// <summary>
        /// Default value for camera manipulation vector magnitude multiplier.
        /// </summary>
        public const float DefaultManipulationCameraVectorMagnitudeMultiplier = BatharsysManipulationMagicNumber;

        #endregion Gfx Constants

        #region DeviceConstants
        
        /// <summary>
        /// Base Screen Width.
        /// </summary>
        public const int ScreenWidthBase = 480;

        /// <summary>
        /// Base Screen Height.
        /// </summary>
        public const int ScreenHeightBase = 854;
        #endregion

        /// <summary>
        /// Default camera angle. Only for manipulation.
        /// </summary>
        public const float CameraDefaultAngle = 45f;
        
        /// <summary>
        /// Default camera top angle. Only for manipulation.
        /// </summary>
        public const float CameraTopViewAngle = 90f;

        #region DatFile
        
        /// <summary>
        /// Height of the floors in dat file.
        /// </summary>
        public const float FloorHeight = 5f;
        
        /// <summary>
        /// Value for the transparent floors.
        /// </summary>
        public const float TransparentFloorAlphaDefaultValue = 0.5f;
        /// <summary>
        /// Float alphas here run from 0 to 1. The byte alphas below run from 0 to 255.
        /// </summary>
        public const float ChangingFloorFocusAlphaDefaultValue = 0.65f;
        /// <summary>
        /// 128 of 255 is about 0.50, the same opacity as TransparentFloorAlphaDefaultValue.
        /// </summary>
        public const byte TransparentElementAlpha = 128;
        /// <summary>
        /// 160 of 255 is about 0.63, so wireframes stay a little more opaque than the element.
        /// </summary>
        public const byte TransparentElementWireframeAlpha = 160;
        public const float ChangingFloorNoFocusAlpha = 0.3f;
        public const float ChangingFloorFinalAlphaToRemove = 0.0024f;
        /// <summary>
        /// Going the whole range from 1 to 0 in steps of this size takes 125 steps.
        /// </summary>
        public const float MultiFloorPathAlphaToAddToGoFromOneToZero = 0.008f;
        #endregion DatFile

        #region Top

        /// <summary>
        /// Height between the block and the billboard when the topic was a GE (Grand Enseigne).
        /// </summary>
        public const float HeightBetweenBlockAndBillboard = 10f;

        /// <summary>
        /// Height between the block and the text when topic wasn't a GE.
        /// </summary>
        public const float HeightBetweenBlockAndText3D = 2f;
        #endregion Top

        #region FileHandling
        /// <summary>
        /// The header text and format number identify a dat file. Change them only together with
        /// the code that reads and writes that file.
        /// </summary>
        public const string DatFileHeader = "VD2MAP";
        public const uint DatFormatVersion = 2;
        /// <summary>
        /// These end with an underscore and are prefixes. The text that follows them is not part of
        /// the constant.
        /// </summary>
        public const string MapPrefixForLogoDestinationMap = "Map_";
        public const string MapPrefixForLogoDestinationUI = "Interface_";
        public const string MapNameForDefaultLogo = "Default";
        /// <summary>
        /// MapNameForDefaultColor itself starts with this prefix, so a plain prefix test also
        /// matches the default colour name. Test for the default name first if the two must be told
        /// apart.
        /// </summary>
        public const string MapPrefixForTopicsColor = "_#couleur";
        public const string MapNameForDefaultColor = "_#couleurDefault";
        public const string MapTopicGrandeEnseigne = "_grandesEnseignes";
        public const string MapTopicUnactiveShapes = "_unactiveShapes";
        /// <summary>
        /// Unlike the JSON file names below, this name already carries its extension, ".xls".
        /// </summary>
        public const string MapRelationFileName = "_relations.xls";

        // Folder paths
        public const string FolderMapData = "MapData";
        /// <summary>
        /// Folder names are bare, with no separator. Join them with a path combine rather than by
        /// hand.
        /// </summary>
        public const string FolderDestinations = "Destinations";
        public const string FolderFloors = "Floors";
        public const string FolderTopics = "Topics";
        public const string FolderHiddenTopics = "HiddenTopics";
        public const string FolderCategories = "Categories";
        public const string FolderNodes = "Nodes";
        public const string FolderPathEdges = "PathEdges";
        public const string FolderItinerary = "Itinerary";

        // File paths
        public const string FileDestinationPhoto = "Photo.png";
        /// <summary>
        /// MapLogo_, MapInterface_ and Logo_ are prefixes with no extension. Only Photo.png and
        /// Texture.png are complete file names.
        /// </summary>
        public const string FileDestinationMapLogo = "MapLogo_";
        public const string FileDestinationInterfaceLogo = "MapInterface_";
        public const string FileFloorTexture = "Texture.png";
        public const string FileTopicLogo = "Logo_";
        /// <summary>
        /// Includes the leading dot.
        /// </summary>
        public const string FileJsonExtension = ".json";
        /// <summary>
        /// These names are lowercase, so on a case-sensitive file system the files on disk must
        /// match exactly.
        /// </summary>
        public const string FileBuilding = "building.json";
        public const string FileNodes = "nodes.json";
        public const string FilePathEdges = "pathedges.json";
        public const string FileItinerary = "itinerary.json";
        /// <summary>
        /// Kept as strings, not chars, so they concatenate and compare as strings directly.
        /// </summary>
        public const string TabCharacter = "\t";
        /// <summary>
        /// The middle dot is above 127, so EncodeToUtf8 turns it into "%B7".
        /// </summary>
        public const string BulletCharacter = "·";
        public const string SpaceCharacter = " ";
        public const string PlusCharacter = "+";
        public const string StarCharacter = "*";

        // Path Nodes
        public const string PathwayPointChangeLevel = "_changeLevel";
        /// <summary>
        /// "_changeLevel" does not contain "_level_", so a search for one never finds the other.
        /// </summary>
        public const string PathwayPointLevel = "_level_";
        #endregion FileHandling

        /// <summary>
        /// Debug Directions -  Minimum angle.
        /// </summary>
        public const int DebugMinimumAngle = 15;

        #region Layers
        /// <summary>
        /// These must match layer names defined in the Unity project. LayerMask.NameToLayer returns
        /// -1 for a name it doesn't know.
        /// </summary>
        public const string LayerBlocks = "Viewer_Block";
        public const string LayerFloors = "Viewer_Floors";
        /// <summary>
        /// "Viewer_Floors" also starts with this prefix, so a StartsWith test on it matches
        /// LayerFloors too.
        /// </summary>
        public const string LayerFloorPrefix = "Viewer_Floor";
        public const string LayerPathNodes = "Viewer_PathNodes";
        public const string LayerBillboards = "Viewer_Billboards";
        #endregion Layers

        public const string FloorPrefixName = "Floor_";

        #region Languages
        /// <summary>
        /// French = 0 through Russian = 28 line up with the 29 entries of LanguageSystemNames and
        /// LanguageShortNames. A new language goes at the same position in all three. Unknown = -1
        /// is not a valid list position.
        /// </summary>
        public enum LanguageIndex
        {
            Unknown = -1,
            /// <summary>
            /// The Description text differs from the member name only for ScottishGaelic ("Scottish
            /// Gaelic").
            /// </summary>
            [Description("French")] French,
            [Description("English")] English,
            [Description("Spanish")] Spanish,
            [Description("German")] German,
            [Description("Catalan")] Catalan,
            [Description("Bulgarian")] Bulgarian,
            [Description("Czech")] Czech,
            [Description("Danish")] Danish,
            [Description("Dutch")] Dutch,
            [Description("Estonian")] Estonian,
            [Description("Finnish")] Finnish,
            [Description("Greek")] Greek,
            [Description("Hungarian")] Hungarian,
            [Description("Irish")] Irish,
            [Description("Italian")] Italian,
            [Description("Latvian")] Latvian,
            [Description("Lithuanian")] Lithuanian,
            [Description("Maltese")] Maltese,
            [Description("Polish")] Polish,
            [Description("Portuguese")] Portuguese,
            [Description("Romanian")] Romanian,
            [Description("Slovak")] Slovak,
            [Description("Slovene")] Slovene,
            [Description("Swedish")] Swedish,
            [Description("Galician")] Galician,
            [Description("Basque")] Basque,
            [Description("Scottish Gaelic")] ScottishGaelic,
            [Description("Welsh")] Welsh,
            [Description("Russian")] Russian
        };

        /// <summary>
        /// Same order as LanguageIndex: position 0 is fr-FR and position 28 is ru-RU.
        /// </summary>
        public static readonly List<string> LanguageSystemNames = new List<string> { "fr-FR", "en-US", "es-ES", "de-DE", "ca-ES", "bg-BG", "cs-CZ", "da-DK", 
                                                                                    "nl-NL", "et-EE", "fi-FI", "el-GR", "hu-HU", "ga-IE", "it-IT", "lv-LV",
                                                                                    "lt-LT", "mt-MT", "pl-PL", "pt-PT", "ro-RO", "sk-SK", "sl-SI", "sv-SE",
                                                                                    "gl-GA", "eu-PV", "gd-GB", "cy-GB", "ru-RU"};

        /// <summary>
        /// Same order as LanguageSystemNames, each entry equal to the part before the dash there.
        /// </summary>
        public static readonly List<string> LanguageShortNames = new List<string> { "fr", "en", "es", "de", "ca", "bg", "cs", "da",
                                                                                    "nl", "et", "fi", "el", "hu", "ga", "it", "lv",
                                                                                    "lt", "mt", "pl", "pt", "ro", "sk", "sl", "sv",
                                                                                    "gl", "eu", "gd", "cy", "ru"};
        #endregion Languages
        /// <summary>
        /// The explicit numbers keep each value fixed if members are reordered.
        /// </summary>
        public enum TextDirection
        {
            Left = 0,
            Right = 1,
            Top = 2,
            Bottom = 3
        }

        public const string CodeRevision = "725";
    }
}
