// Namespaces of the larger product that files here name in using directives, though they use
// none of their types.
namespace Bralerio.App.DataAccess { }
namespace Bralerio.Shared.Common { }
namespace Bralerio.Shared.CommonLibrary { }
namespace Bralerio.Shared.Encryption { }
namespace Bralerio.Shared.ExceptionManagement { }
namespace Bralerio.Shared.DataAccess.DataAccessExceptionHandling { }
namespace Bralerio.Shared.Report.DataAccess { }
namespace Bralerio.Shared.Report.RWData { }
namespace Bralerio.Shared.VMGold.Common { }
namespace Bralerio.Shared.VMGold.DataAccess { }
namespace Bralerio.Shared.VMGold.DBLogFile { }
namespace Bralerio.Shared.VMGold.MF.Common { }
namespace Bralerio.Shared.VMGold.MF.MFCommon { }
namespace Bralerio.Shared.VMGold.WM.CommonData { }
namespace Bralerio.Shared.VMGold.WM.CommonLibrary { }
namespace Bralerio.AppServices.DataAccess.IDAL.VMGold.DEMaster { }
namespace Bralerio.AppServices.DataAccess.IDAL.VMGold.DEMasterDetail { }
namespace Bralerio.AppServices.DataAccess.IDAL.VMGold.WM.OtherAssets { }
namespace Bralerio.AppServices.DataAccess.SQLServerDAL.VMGold.MF.REOffice { }
