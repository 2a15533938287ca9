/*
 * Defines a table of per-component setup values as public static string fields on the shared
 * partial setup class. Each component gets three fields with one name prefix and three suffixes:
 * REGISTRY_SUBKEY_PRODUCT_INFO holds a registry subkey name, REGISTRY_BACKUPDIR_PRODUCT_INFO a
 * short backup folder tag, and SETUP_PRODUCT_LOG a log file name. Every value is a literal set by
 * its field initializer when the type is initialized, with nothing computed. Because the class is
 * partial, its other parts can read these fields without qualification. The fields are static and
 * not readonly, so an assignment anywhere changes the value for every user in the process.
 */
using Elvovia.Setup.ClassLibraries.CustomActions;
using System.Configuration.Install;
using Elvovia.Setup.ClassLibraries.FileConfigParser;
using Elvovia.Setup.ClassLibraries.FileIniParser;
using Elvovia.Setup.ClassLibraries.FileJsonParser;
using System.Data.SqlClient;

namespace Elvovia.Setup.ClassLibraries.CustomActions.Omnia
{
    public partial class OmniaSetupTools : SetupTools
    {
        // Product Specific Constants
        public static string DBS_REGISTRY_SUBKEY_PRODUCT_INFO = @"Braroro Elvovia Omnia DBComponents";
        /// <summary>
        /// The DBS tag is the same as its field prefix, but several later groups break that pattern
        /// (APP has APPS and OMNIASRV has SRV). Always read a tag from its own field rather than
        /// building it from the prefix.
        /// </summary>
        public static string DBS_REGISTRY_BACKUPDIR_PRODUCT_INFO = @"DBS";
        /// <summary>
        /// Log names here are bare file names with a .log extension and no directory part. Any
        /// folder they end up in has to be joined on by the code that uses them.
        /// </summary>
        public static string DBS_SETUP_PRODUCT_LOG = @"OmniaSetupDbMachine.log";

        /// <summary>
        /// The APP group's tag is APPS, one letter longer than its prefix. Code that finds a group
        /// by matching the tag against the prefix would miss this group.
        /// </summary>
        public static string APP_REGISTRY_SUBKEY_PRODUCT_INFO = @"Braroro Elvovia Omnia Applications";
        public static string APP_REGISTRY_BACKUPDIR_PRODUCT_INFO = @"APPS";
        /// <summary>
        /// Every log name in the table starts with OmniaSetup and ends with .log. This one has
        /// nothing in between, so the middle part is all that keeps the other log names distinct
        /// from it and from each other.
        /// </summary>
        public static string APP_SETUP_PRODUCT_LOG = @"OmniaSetup.log";

        /// <summary>
        /// WEBC and the WEB group below differ by one letter in prefix and tag, and by one word in
        /// the log name. Pairing a WEBC subkey with a WEB log or tag would silently mix the two
        /// components' data.
        /// </summary>
        public static string WEBC_REGISTRY_SUBKEY_PRODUCT_INFO = @"Braroro Elvovia Omnia WebCommons";
        /// <summary>
        /// WEBC starts with WEB, so matching tags by prefix or with StartsWith would count this
        /// group as WEB as well. Use exact string comparison when looking up a tag.
        /// </summary>
        public static string WEBC_REGISTRY_BACKUPDIR_PRODUCT_INFO = @"WEBC";
        public static string WEBC_SETUP_PRODUCT_LOG = @"OmniaSetupWebCommonsComponents.log";

        /// <summary>
        /// The WEB group's three values are a subkey ending in Web, the tag WEB, and
        /// OmniaSetupWebComponents.log.
        /// </summary>
        public static string WEB_REGISTRY_SUBKEY_PRODUCT_INFO = @"Braroro Elvovia Omnia Web";
        public static string WEB_REGISTRY_BACKUPDIR_PRODUCT_INFO = @"WEB";
        public static string WEB_SETUP_PRODUCT_LOG = @"OmniaSetupWebComponents.log";

        /// <summary>
        /// The UTO and WRK subkeys differ from the rest of the table in their third word, so a
        /// search that expects the third word shared by the other groups will not find these two.
        /// </summary>
        public static string UTO_REGISTRY_SUBKEY_PRODUCT_INFO = @"Braroro Elvovia Utopia Applications";
        /// <summary>
        /// UTOAPPS is longer than the UTO prefix and also ends in APPS, the tag of the APP group.
        /// An EndsWith check on APPS would match both groups.
        /// </summary>
        public static string UTO_REGISTRY_BACKUPDIR_PRODUCT_INFO = @"UTOAPPS";
        public static string UTO_SETUP_PRODUCT_LOG = @"OmniaSetupUtopiaApps.log";

        /// <summary>
        /// WRK's tag equals its prefix. Its log name still starts with OmniaSetup like all the
        /// others, even though its subkey's third word is different.
        /// </summary>
        public static string WRK_REGISTRY_SUBKEY_PRODUCT_INFO = @"Braroro Elvovia Utopia Workstation";
        public static string WRK_REGISTRY_BACKUPDIR_PRODUCT_INFO = @"WRK";
        public static string WRK_SETUP_PRODUCT_LOG = @"OmniaSetupUtopiaWorkstation.log";

        /// <summary>
        /// The OGUI tag is a prefix of the OGUICMN tag below, and likewise for their subkeys, which
        /// differ only by a trailing word. Only an exact comparison tells the two groups apart.
        /// </summary>
        public static string OGUI_REGISTRY_SUBKEY_PRODUCT_INFO = @"Braroro Elvovia Omnia Gui";
        public static string OGUI_REGISTRY_BACKUPDIR_PRODUCT_INFO = @"OGUI";
        public static string OGUI_SETUP_PRODUCT_LOG = @"OmniaSetupGui.log";

        public static string OGUICMN_REGISTRY_SUBKEY_PRODUCT_INFO = @"Braroro Elvovia Omnia Gui Commons";
        /// <summary>
        /// OGUICMN repeats its whole field prefix as its tag. The log name spells the suffix out as
        /// GuiCommons rather than reusing the tag letters.
        /// </summary>
        public static string OGUICMN_REGISTRY_BACKUPDIR_PRODUCT_INFO = @"OGUICMN";
        public static string OGUICMN_SETUP_PRODUCT_LOG = @"OmniaSetupGuiCommons.log";

        /// <summary>
        /// Unlike most subkeys, this one ends in a single word with no spaces, so code that splits
        /// subkeys on spaces gets fewer parts for WCM than for the groups above.
        /// </summary>
        public static string WCM_REGISTRY_SUBKEY_PRODUCT_INFO = @"Braroro Elvovia Omnia OmniaWCMService";
        public static string WCM_REGISTRY_BACKUPDIR_PRODUCT_INFO = @"WCM";
        public static string WCM_SETUP_PRODUCT_LOG = @"OmniaSetupWCMService.log";

        /// <summary>
        /// OMNIASRV is the one group whose tag (SRV) is shorter than its field prefix and matches
        /// only its tail. Its log name is OmniaSetupOmniaServer.log.
        /// </summary>
        public static string OMNIASRV_REGISTRY_SUBKEY_PRODUCT_INFO = @"Braroro Elvovia Omnia Server";
        public static string OMNIASRV_REGISTRY_BACKUPDIR_PRODUCT_INFO = @"SRV";
        public static string OMNIASRV_SETUP_PRODUCT_LOG = @"OmniaSetupOmniaServer.log";

        /// <summary>
        /// Every group from here to the end has a field prefix and a tag that start with MS_. None
        /// of the ten groups above uses that start, so the two sets of tags cannot collide; across
        /// the whole table no two tags are equal.
        /// </summary>
        public static string MS_CORE_MANAGERS_REGISTRY_SUBKEY_PRODUCT_INFO = @"Braroro Elvovia Omnia Core Managers";
        /// <summary>
        /// MS_CM comes from the two words of the prefix. The later core extension group uses
        /// MS_CEM, so the two tags differ by one letter.
        /// </summary>
        public static string MS_CORE_MANAGERS_REGISTRY_BACKUPDIR_PRODUCT_INFO = @"MS_CM";
        public static string MS_CORE_MANAGERS_SETUP_PRODUCT_LOG = @"OmniaSetupCoreManagers.log";

        public static string MS_DATA_SYNC_REGISTRY_SUBKEY_PRODUCT_INFO = @"Braroro Elvovia Omnia Data Sync";
        public static string MS_DATA_SYNC_REGISTRY_BACKUPDIR_PRODUCT_INFO = @"MS_DS";
        public static string MS_DATA_SYNC_SETUP_PRODUCT_LOG = @"OmniaSetupDataSync.log";

        public static string MS_NET_EVENTS_REGISTRY_SUBKEY_PRODUCT_INFO = @"Braroro Elvovia Omnia Network Events";
        public static string MS_NET_EVENTS_REGISTRY_BACKUPDIR_PRODUCT_INFO = @"MS_NTEV";
        public static string MS_NET_EVENTS_SETUP_PRODUCT_LOG = @"OmniaSetupNetworkEvents.log";

        public static string MS_ELEC_SIGNS_REGISTRY_SUBKEY_PRODUCT_INFO = @"Braroro Elvovia Omnia Electronic Signs";
        public static string MS_ELEC_SIGNS_REGISTRY_BACKUPDIR_PRODUCT_INFO = @"MS_ELSG";
        public static string MS_ELEC_SIGNS_SETUP_PRODUCT_LOG = @"OmniaSetupElectronicSigns.log";

        public static string MS_SIGNAL_GROUPS_REGISTRY_SUBKEY_PRODUCT_INFO = @"Braroro Elvovia Omnia Signal Groups";
        public static string MS_SIGNAL_GROUPS_REGISTRY_BACKUPDIR_PRODUCT_INFO = @"MS_SG";
        public static string MS_SIGNAL_GROUPS_SETUP_PRODUCT_LOG = @"OmniaSetupSignalGroups.log";

        /// <summary>
        /// The subkey's last two words are joined with no space, while its log name and tag follow
        /// the usual pattern. An exact match against this subkey has to keep that spelling.
        /// </summary>
        public static string MS_SCATS_ADAPTER_REGISTRY_SUBKEY_PRODUCT_INFO = @"Braroro Elvovia Omnia ScatsAdapter";
        public static string MS_SCATS_ADAPTER_REGISTRY_BACKUPDIR_PRODUCT_INFO = @"MS_SCATS";
        public static string MS_SCATS_ADAPTER_SETUP_PRODUCT_LOG = @"OmniaSetupScatsAdapter.log";

        public static string MS_QMIC_ADAPTER_REGISTRY_SUBKEY_PRODUCT_INFO = @"Braroro Elvovia Omnia QMIC Adapter";
        public static string MS_QMIC_ADAPTER_REGISTRY_BACKUPDIR_PRODUCT_INFO = @"MS_QMIC";
        public static string MS_QMIC_ADAPTER_SETUP_PRODUCT_LOG = @"OmniaSetupQMICAdapter.log";

        public static string MS_PTV_ADAPTER_REGISTRY_SUBKEY_PRODUCT_INFO = @"Braroro Elvovia Omnia PTV Adapter";
        public static string MS_PTV_ADAPTER_REGISTRY_BACKUPDIR_PRODUCT_INFO = @"MS_PTVA";
        public static string MS_PTV_ADAPTER_SETUP_PRODUCT_LOG = @"OmniaSetupPTVAdapter.log";

        /// <summary>
        /// The three NTCIP groups here, and the 1203 group near the end, differ only in their
        /// four-digit number across the subkey, tag and log name. Copying one group to make another
        /// means changing the number in all three values.
        /// </summary>
        public static string MS_NTCIP1209_ADAPTER_REGISTRY_SUBKEY_PRODUCT_INFO = @"Braroro Elvovia Omnia NTCIP 1209 Adapter";
        public static string MS_NTCIP1209_ADAPTER_REGISTRY_BACKUPDIR_PRODUCT_INFO = @"MS_NTCIP1209";
        public static string MS_NTCIP1209_ADAPTER_SETUP_PRODUCT_LOG = @"OmniaSetupNTCIP1209Adapter.log";

        public static string MS_NTCIP1204_ADAPTER_REGISTRY_SUBKEY_PRODUCT_INFO = @"Braroro Elvovia Omnia NTCIP 1204 Adapter";
        public static string MS_NTCIP1204_ADAPTER_REGISTRY_BACKUPDIR_PRODUCT_INFO = @"MS_NTCIP1204";
        public static string MS_NTCIP1204_ADAPTER_SETUP_PRODUCT_LOG = @"OmniaSetupNTCIP1204Adapter.log";

        public static string MS_NTCIP1206_ADAPTER_REGISTRY_SUBKEY_PRODUCT_INFO = @"Braroro Elvovia Omnia NTCIP 1206 Adapter";
        public static string MS_NTCIP1206_ADAPTER_REGISTRY_BACKUPDIR_PRODUCT_INFO = @"MS_NTCIP1206";
        public static string MS_NTCIP1206_ADAPTER_SETUP_PRODUCT_LOG = @"OmniaSetupNTCIP1206Adapter.log";

        /// <summary>
        /// From this group on, many tags add a trailing A to the short name (MS_ADAMA, MS_PTVA
        /// above, MS_GENA below), but not all of them do. Each tag must be read as written.
        /// </summary>
        public static string MS_ADAM_ADAPTER_REGISTRY_SUBKEY_PRODUCT_INFO = @"Braroro Elvovia Omnia ADAM Adapter";
        public static string MS_ADAM_ADAPTER_REGISTRY_BACKUPDIR_PRODUCT_INFO = @"MS_ADAMA";
        public static string MS_ADAM_ADAPTER_SETUP_PRODUCT_LOG = @"OmniaSetupADAMAdapter.log";

        public static string MS_GENETEC_ADAPTER_REGISTRY_SUBKEY_PRODUCT_INFO = @"Braroro Elvovia Omnia GENETEC Adapter";
        public static string MS_GENETEC_ADAPTER_REGISTRY_BACKUPDIR_PRODUCT_INFO = @"MS_GENA";
        public static string MS_GENETEC_ADAPTER_SETUP_PRODUCT_LOG = @"OmniaSetupGENETECAdapter.log";

        public static string MS_FLUX_ADAPTER_REGISTRY_SUBKEY_PRODUCT_INFO = @"Braroro Elvovia Omnia FLUX Adapter";
        public static string MS_FLUX_ADAPTER_REGISTRY_BACKUPDIR_PRODUCT_INFO = @"MS_FLUX";
        public static string MS_FLUX_ADAPTER_SETUP_PRODUCT_LOG = @"OmniaSetupFLUXAdapter.log";

        /// <summary>
        /// This group's field names leave out ADAPTER, while most neighbours include it. The subkey
        /// and log name both add DataSync after RMC.
        /// </summary>
        public static string MS_RMC_REGISTRY_SUBKEY_PRODUCT_INFO = @"Braroro Elvovia Omnia RMC Data Sync";
        public static string MS_RMC_REGISTRY_BACKUPDIR_PRODUCT_INFO = @"MS_RMC";
        public static string MS_RMC_SETUP_PRODUCT_LOG = @"OmniaSetupRMCDataSync.log";

        public static string MS_IVRID_ADAPTER_REGISTRY_SUBKEY_PRODUCT_INFO = @"Braroro Elvovia Omnia IVRI Dispatcher Adapter";
        public static string MS_IVRID_ADAPTER_REGISTRY_BACKUPDIR_PRODUCT_INFO = @"MS_IVRIDA";
        public static string MS_IVRID_ADAPTER_SETUP_PRODUCT_LOG = @"OmniaSetupIVRIDispatcherAdapter.log";

        public static string MS_TAT_ADAPTER_REGISTRY_SUBKEY_PRODUCT_INFO = @"Braroro Elvovia Omnia Tattile Adapter";
        public static string MS_TAT_ADAPTER_REGISTRY_BACKUPDIR_PRODUCT_INFO = @"MS_TAT";
        public static string MS_TAT_ADAPTER_SETUP_PRODUCT_LOG = @"OmniaSetupTattileAdapter.log";

        public static string MS_MVDS_ADAPTER_REGISTRY_SUBKEY_PRODUCT_INFO = @"Braroro Elvovia Omnia MVDS Adapter";
        public static string MS_MVDS_ADAPTER_REGISTRY_BACKUPDIR_PRODUCT_INFO = @"MS_MVDS";
        public static string MS_MVDS_ADAPTER_SETUP_PRODUCT_LOG = @"OmniaSetupMVDSAdapter.log";

        public static string MS_AMS_REGISTRY_SUBKEY_PRODUCT_INFO = @"Braroro Elvovia Omnia Asset Management Systems";
        public static string MS_AMS_REGISTRY_BACKUPDIR_PRODUCT_INFO = @"MS_AMS";
        public static string MS_AMS_SETUP_PRODUCT_LOG = @"OmniaSetupAssetManagementSystems.log";

        /// <summary>
        /// This prefix, MS_PD, has no letters in common with its subkey or log name, which name a
        /// different product word and a year. MS_PD appears only in the field names and the tag.
        /// </summary>
        public static string MS_PD_ADAPTER_REGISTRY_SUBKEY_PRODUCT_INFO = @"Braroro Elvovia Omnia Quavenor 2020";
        public static string MS_PD_ADAPTER_REGISTRY_BACKUPDIR_PRODUCT_INFO = @"MS_PD";
        public static string MS_PD_ADAPTER_SETUP_PRODUCT_LOG = @"OmniaSetupQuavenor2020.log";

        public static string MS_RTMS_ADAPTER_REGISTRY_SUBKEY_PRODUCT_INFO = @"Braroro Elvovia Omnia Rtms Adapter";
        public static string MS_RTMS_ADAPTER_REGISTRY_BACKUPDIR_PRODUCT_INFO = @"MS_RTMS";
        public static string MS_RTMS_ADAPTER_SETUP_PRODUCT_LOG = @"OmniaSetupRtmsAdapter.log";

        public static string MS_SNAPS_ADAPTER_REGISTRY_SUBKEY_PRODUCT_INFO = @"Braroro Elvovia Omnia SNAPS Adapter";
        public static string MS_SNAPS_ADAPTER_REGISTRY_BACKUPDIR_PRODUCT_INFO = @"MS_SNAPS";
        public static string MS_SNAPS_ADAPTER_SETUP_PRODUCT_LOG = @"OmniaSetupSNAPSAdapter.log";

        /// <summary>
        /// The tag MS_DLA comes from the initials of the subkey's words, while the log name spells
        /// them out as DataLake.
        /// </summary>
        public static string MS_DLA_ADAPTER_REGISTRY_SUBKEY_PRODUCT_INFO = @"Braroro Elvovia Omnia Data Lake Adapter";
        public static string MS_DLA_ADAPTER_REGISTRY_BACKUPDIR_PRODUCT_INFO = @"MS_DLA";
        public static string MS_DLA_ADAPTER_SETUP_PRODUCT_LOG = @"OmniaSetupDataLakeAdapter.log";
        
        public static string MS_SWARM_ADAPTER_REGISTRY_SUBKEY_PRODUCT_INFO = @"Braroro Elvovia Omnia SWARM Adapter";
        public static string MS_SWARM_ADAPTER_REGISTRY_BACKUPDIR_PRODUCT_INFO = @"MS_SWARM";
        public static string MS_SWARM_ADAPTER_SETUP_PRODUCT_LOG = @"OmniaSetupSWARMAdapter.log";

        public static string MS_ELA_ADAPTER_REGISTRY_SUBKEY_PRODUCT_INFO = @"Braroro Elvovia Omnia Elastic Adapter";
        public static string MS_ELA_ADAPTER_REGISTRY_BACKUPDIR_PRODUCT_INFO = @"MS_ELA";
        public static string MS_ELA_ADAPTER_SETUP_PRODUCT_LOG = @"OmniaSetupElasticAdapter.log";
		/// <summary>
		/// These three strings have no @ prefix, unlike the rest of the table. They contain no
		/// backslashes or escape sequences, so their values are the same as they would be with @.
		/// </summary>
		public static string MS_TTRDA_ADAPTER_REGISTRY_SUBKEY_PRODUCT_INFO = "Braroro Elvovia Omnia TomTom RealTime Data Feed Adapter";
        public static string MS_TTRDA_ADAPTER_REGISTRY_BACKUPDIR_PRODUCT_INFO = "MS_TTRDA";
        public static string MS_TTRDA_ADAPTER_SETUP_PRODUCT_LOG = "OmniaSetupTomTomRealTimeDataFeedAdapter.log";
        
        /// <summary>
        /// MS_TT, MS_TTA, MS_TTRDA and MS_TTITA all start with MS_TT, so a StartsWith match on
        /// MS_TT would pick up four groups. Each needs an exact lookup.
        /// </summary>
        public static string MS_TTA_ADAPTER_REGISTRY_SUBKEY_PRODUCT_INFO = @"Braroro Elvovia Omnia TomTom Adapter";
        public static string MS_TTA_ADAPTER_REGISTRY_BACKUPDIR_PRODUCT_INFO = @"MS_TTA";
        public static string MS_TTA_ADAPTER_SETUP_PRODUCT_LOG = @"OmniaSetupTomTomAdapter.log";

        public static string MS_WAZE_ADAPTER_REGISTRY_SUBKEY_PRODUCT_INFO = @"Braroro Elvovia Omnia WAZE Adapter";
        public static string MS_WAZE_ADAPTER_REGISTRY_BACKUPDIR_PRODUCT_INFO = @"MS_WAZE";
        public static string MS_WAZE_ADAPTER_SETUP_PRODUCT_LOG = @"OmniaSetupWAZEAdapter.log";

        public static string MS_QPRO_ADAPTER_REGISTRY_SUBKEY_PRODUCT_INFO = @"Braroro Elvovia Omnia QPRO Adapter";
        public static string MS_QPRO_ADAPTER_REGISTRY_BACKUPDIR_PRODUCT_INFO = @"MS_QPRO";
        public static string MS_QPRO_ADAPTER_SETUP_PRODUCT_LOG = @"OmniaSetupQPROAdapter.log";

        public static string MS_ARHA_ADAPTER_REGISTRY_SUBKEY_PRODUCT_INFO = @"Braroro Elvovia Omnia ARH Adapter";
        public static string MS_ARHA_ADAPTER_REGISTRY_BACKUPDIR_PRODUCT_INFO = @"MS_ARHA";
        public static string MS_ARHA_ADAPTER_SETUP_PRODUCT_LOG = @"OmniaSetupARHAdapter.log";

        /// <summary>
        /// Here the tag, MS_HERE, drops the trailing A that the MS_HEREA field prefix carries,
        /// unlike MS_ISUA and MS_ARHA, which keep it. Do not derive this tag from the field name.
        /// </summary>
        public static string MS_HEREA_ADAPTER_REGISTRY_SUBKEY_PRODUCT_INFO = @"Braroro Elvovia Omnia HERE Adapter";
        public static string MS_HEREA_ADAPTER_REGISTRY_BACKUPDIR_PRODUCT_INFO = @"MS_HERE";
        public static string MS_HEREA_ADAPTER_SETUP_PRODUCT_LOG = @"OmniaSetupHEREAdapter.log";

        public static string MS_ISUA_ADAPTER_REGISTRY_SUBKEY_PRODUCT_INFO = @"Braroro Elvovia Omnia ISU Adapter";
        public static string MS_ISUA_ADAPTER_REGISTRY_BACKUPDIR_PRODUCT_INFO = @"MS_ISUA";
        public static string MS_ISUA_ADAPTER_SETUP_PRODUCT_LOG = @"OmniaSetupISUAdapter.log";

        /// <summary>
        /// The tag MS_SFE is built from initials of the subkey words, not from the field prefix
        /// MS_SIGNAL_FEEDEXP.
        /// </summary>
        public static string MS_SIGNAL_FEEDEXP_REGISTRY_SUBKEY_PRODUCT_INFO = @"Braroro Elvovia Omnia Signal Feedback Exporter";
        public static string MS_SIGNAL_FEEDEXP_REGISTRY_BACKUPDIR_PRODUCT_INFO = @"MS_SFE";
        public static string MS_SIGNAL_FEEDEXP_SETUP_PRODUCT_LOG = @"OmniaSetupSignalFeedbackExporter.log";

        /// <summary>
        /// MS_CMG is the tag for the MS_CCAM_MG fields. It starts like MS_CM, the core managers
        /// tag, so MS_CM must be compared exactly to avoid matching this group too.
        /// </summary>
        public static string MS_CCAM_MG_REGISTRY_SUBKEY_PRODUCT_INFO = @"Braroro Elvovia Omnia CCAM Message Generator";
        public static string MS_CCAM_MG_REGISTRY_BACKUPDIR_PRODUCT_INFO = @"MS_CMG";
        public static string MS_CCAM_MG_SETUP_PRODUCT_LOG = @"OmniaSetupCCAMMessageGenerator.log";

        /// <summary>
        /// The field prefix MS_PUBLIC_MTP, the tag MS_PTP and the log name's words all abbreviate
        /// differently. Matching across the three values has to use the exact strings.
        /// </summary>
        public static string MS_PUBLIC_MTP_REGISTRY_SUBKEY_PRODUCT_INFO = @"Braroro Elvovia Omnia Public Transport Priority";
        public static string MS_PUBLIC_MTP_REGISTRY_BACKUPDIR_PRODUCT_INFO = @"MS_PTP";
        public static string MS_PUBLIC_MTP_SETUP_PRODUCT_LOG = @"OmniaSetupPublicTransportPriority.log";

        public static string MS_TGS_REGISTRY_SUBKEY_PRODUCT_INFO = @"Braroro Elvovia Omnia Traffic Gateway Service";
        public static string MS_TGS_REGISTRY_BACKUPDIR_PRODUCT_INFO = @"MS_TGS";
        public static string MS_TGS_SETUP_PRODUCT_LOG = @"OmniaSetupTrafficGatewayService.log";

        public static string MS_LCSE_REGISTRY_SUBKEY_PRODUCT_INFO = @"Braroro Elvovia Omnia LCS Engine";
        public static string MS_LCSE_REGISTRY_BACKUPDIR_PRODUCT_INFO = @"MS_LCSE";
        public static string MS_LCSE_SETUP_PRODUCT_LOG = @"OmniaSetupLCSEngine.log";

        public static string MS_SURA_ADAPTER_REGISTRY_SUBKEY_PRODUCT_INFO = @"Braroro Elvovia Omnia Survision Adapter";
        public static string MS_SURA_ADAPTER_REGISTRY_BACKUPDIR_PRODUCT_INFO = @"MS_SURA";
        public static string MS_SURA_ADAPTER_SETUP_PRODUCT_LOG = @"OmniaSetupSurvisionAdapter.log";

        /// <summary>
        /// As with WCM, the subkey ends in one joined word. The log name repeats that word after
        /// OmniaSetup, so it is one of the longest log names here.
        /// </summary>
        public static string MS_OPCUA_REGISTRY_SUBKEY_PRODUCT_INFO = @"Braroro Elvovia Omnia OPCUAElectronicSignsServer";
        public static string MS_OPCUA_REGISTRY_BACKUPDIR_PRODUCT_INFO = @"MS_OPCUA";
        public static string MS_OPCUA_SETUP_PRODUCT_LOG = @"OmniaSetupOPCUAElectronicSignsServer.log";

        public static string MS_DATI_REGISTRY_SUBKEY_PRODUCT_INFO = @"Braroro Elvovia Omnia Datex2Interface";
        public static string MS_DATI_REGISTRY_BACKUPDIR_PRODUCT_INFO = @"MS_DATI";
        public static string MS_DATI_SETUP_PRODUCT_LOG = @"OmniaSetupDatex2Interface.log";

        /// <summary>
        /// MS_TT is the shortest tag in the MS_TT family, and it is a prefix of MS_TTA, MS_TTRDA
        /// and MS_TTITA. Exact comparison is needed to pick this group alone.
        /// </summary>
        public static string MS_TT_REGISTRY_SUBKEY_PRODUCT_INFO = @"Braroro Elvovia Omnia TravelTime";
        public static string MS_TT_REGISTRY_BACKUPDIR_PRODUCT_INFO = @"MS_TT";
        public static string MS_TT_SETUP_PRODUCT_LOG = @"OmniaSetupTravelTime.log";

        public static string MS_IA_ADAPTER_REGISTRY_SUBKEY_PRODUCT_INFO = @"Braroro Elvovia Omnia Instation Adapter";
        public static string MS_IA_ADAPTER_REGISTRY_BACKUPDIR_PRODUCT_INFO = @"MS_IA";
        public static string MS_IA_ADAPTER_SETUP_PRODUCT_LOG = @"OmniaSetupInstationdapter.log";

        public static string MS_WFM_REGISTRY_SUBKEY_PRODUCT_INFO = @"Braroro Elvovia Omnia WorkFlow Manager";
        public static string MS_WFM_REGISTRY_BACKUPDIR_PRODUCT_INFO = @"MS_WFM";
        public static string MS_WFM_SETUP_PRODUCT_LOG = @"OmniaSetupWorkFlowManager.log";

        /// <summary>
        /// The tag MS_WONDA shortens the field prefix MS_WOND and then adds A, while the log name
        /// spells the word out in full.
        /// </summary>
        public static string MS_WOND_ADAPTER_REGISTRY_SUBKEY_PRODUCT_INFO = @"Braroro Elvovia Omnia Wonderware Adapter";
        public static string MS_WOND_ADAPTER_REGISTRY_BACKUPDIR_PRODUCT_INFO = @"MS_WONDA";
        public static string MS_WOND_ADAPTER_SETUP_PRODUCT_LOG = @"OmniaSetupWonderwareAdapter.log";

        public static string MS_IRD_ADAPTER_REGISTRY_SUBKEY_PRODUCT_INFO = @"Braroro Elvovia Omnia IRD Adapter ";
        public static string MS_IRD_ADAPTER_REGISTRY_BACKUPDIR_PRODUCT_INFO = @"MS_IRDA";
        public static string MS_IRD_ADAPTER_SETUP_PRODUCT_LOG = @"OmniaSetupIRDAdapter.log";

        public static string MS_APM_ADAPTER_REGISTRY_SUBKEY_PRODUCT_INFO = @"Braroro Elvovia Omnia APM Adapter";
        public static string MS_APM_ADAPTER_REGISTRY_BACKUPDIR_PRODUCT_INFO = @"MS_APMA";
        public static string MS_APM_ADAPTER_SETUP_PRODUCT_LOG = @"OmniaSetupAPMAdapter.log";

        public static string MS_CLOG_ADAPTER_REGISTRY_SUBKEY_PRODUCT_INFO = @"Braroro Elvovia Omnia Citilog Adapter";
        public static string MS_CLOG_ADAPTER_REGISTRY_BACKUPDIR_PRODUCT_INFO = @"MS_CLOGA";
        public static string MS_CLOG_ADAPTER_SETUP_PRODUCT_LOG = @"OmniaSetupCitilogAdapter.log";

        public static string MS_OHVD_ADAPTER_REGISTRY_SUBKEY_PRODUCT_INFO = @"Braroro Elvovia Omnia OHVD Adapter";
        public static string MS_OHVD_ADAPTER_REGISTRY_BACKUPDIR_PRODUCT_INFO = @"MS_OHVDA";
        public static string MS_OHVD_ADAPTER_SETUP_PRODUCT_LOG = @"OmniaSetupOHVDAdapter.log";

        public static string MS_ACYC_ADAPTER_REGISTRY_SUBKEY_PRODUCT_INFO = @"Braroro Elvovia Omnia Acyclica Adapter";
        public static string MS_ACYC_ADAPTER_REGISTRY_BACKUPDIR_PRODUCT_INFO = @"MS_ACYCA";
        public static string MS_ACYC_ADAPTER_SETUP_PRODUCT_LOG = @"OmniaSetupAcyclicaAdapter.log";

        /// <summary>
        /// The MS_WIMT tag equals its field prefix. The subkey joins its first two words with no
        /// space and then adds a separate word.
        /// </summary>
        public static string MS_WIMT_REGISTRY_SUBKEY_PRODUCT_INFO = @"Braroro Elvovia Omnia WIMTransaction Aggregator";
        public static string MS_WIMT_REGISTRY_BACKUPDIR_PRODUCT_INFO = @"MS_WIMT";
        public static string MS_WIMT_SETUP_PRODUCT_LOG = @"OmniaSetupWIMTransactionAggregator.log";

        public static string MS_UTCI_REGISTRY_SUBKEY_PRODUCT_INFO = @"Braroro Elvovia Omnia UTC Interface";
        public static string MS_UTCI_REGISTRY_BACKUPDIR_PRODUCT_INFO = @"MS_UTCI";
        public static string MS_UTCI_SETUP_PRODUCT_LOG = @"OmniaSetupUTCInterface.log";

        /// <summary>
        /// This is the fourth NTCIP group, apart from the other three above. Any code that works
        /// through the NTCIP groups together has to include this one as well.
        /// </summary>
        public static string MS_NTCIP1203_ADAPTER_REGISTRY_SUBKEY_PRODUCT_INFO = @"Braroro Elvovia Omnia NTCIP 1203 Adapter";
        public static string MS_NTCIP1203_ADAPTER_REGISTRY_BACKUPDIR_PRODUCT_INFO = @"MS_NTCIP1203";
        public static string MS_NTCIP1203_ADAPTER_SETUP_PRODUCT_LOG = @"OmniaSetupNTCIP1203Adapter.log";

        /// <summary>
        /// MS_CEM must not be confused with MS_CM above. Both subkeys start with the same words,
        /// and only the Extension word and the middle letter of the tag tell them apart.
        /// </summary>
        public static string MS_CORE_EXT_MANAGERS_REGISTRY_SUBKEY_PRODUCT_INFO = @"Braroro Elvovia Omnia Core Extension Managers";
        public static string MS_CORE_EXT_MANAGERS_REGISTRY_BACKUPDIR_PRODUCT_INFO = @"MS_CEM";
        public static string MS_CORE_EXT_MANAGERS_SETUP_PRODUCT_LOG = @"OmniaSetupCoreExtensionManagers.log";

        public static string MS_ADISC_ADAPTER_REGISTRY_SUBKEY_PRODUCT_INFO = @"Braroro Elvovia Omnia Asset Discovery Adapter";
        public static string MS_ADISC_ADAPTER_REGISTRY_BACKUPDIR_PRODUCT_INFO = @"MS_ADISCA";
        public static string MS_ADISC_ADAPTER_SETUP_PRODUCT_LOG = @"OmniaSetupAssetDiscoveryAdapter.log";

        public static string MS_MKTTP_ADAPTER_REGISTRY_SUBKEY_PRODUCT_INFO = @"Braroro Elvovia Omnia MKTTPark Adapter";
        public static string MS_MKTTP_ADAPTER_REGISTRY_BACKUPDIR_PRODUCT_INFO = @"MS_MKTTPA";
        public static string MS_MKTTP_ADAPTER_SETUP_PRODUCT_LOG = @"OmniaSetupMKTTParkAdapter.log";

        /// <summary>
        /// Here the log name shortens a middle word to Int, so it does not match the subkey's
        /// joined words. Take the log name from this field, not from the subkey.
        /// </summary>
        public static string MS_TTIT_ADAPTER_REGISTRY_SUBKEY_PRODUCT_INFO = @"Braroro Elvovia Omnia TomTomIntermediateTraffic Adapter";
        public static string MS_TTIT_ADAPTER_REGISTRY_BACKUPDIR_PRODUCT_INFO = @"MS_TTITA";
        public static string MS_TTIT_ADAPTER_SETUP_PRODUCT_LOG = @"OmniaSetupTomTomIntTrafficAdapter.log";

        /// <summary>
        /// The last group follows the usual pattern: the tag MS_PATSA is the field prefix plus a
        /// trailing A, and the log name spells out the subkey's joined word.
        /// </summary>
        public static string MS_PATS_ADAPTER_REGISTRY_SUBKEY_PRODUCT_INFO = @"Braroro Elvovia Omnia PATrafficService Adapter";
        public static string MS_PATS_ADAPTER_REGISTRY_BACKUPDIR_PRODUCT_INFO = @"MS_PATSA";
        public static string MS_PATS_ADAPTER_SETUP_PRODUCT_LOG = @"OmniaSetupPATrafficServiceAdapter.log";


    }
}
