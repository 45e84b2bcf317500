// Namespaces that Imps name only in using lines; no type of them is used.
namespace AlvorioCaWS.BLL.JLCommon { }
namespace OISCASignClient { }
namespace AlvorioCaSignClient.CommonUtil { }
namespace AlvorioCaFreeProgressWS { }
namespace NetOneX2 { }
namespace HebcaSvsClient { }
namespace NorvoBex.Logger { }
namespace AlvorioCA.CaInterface { }
namespace Alvorio.BasicParam.Certificate { }
namespace Seal.Tool { }
namespace SealServiceClientLib { }
