// Namespaces that the game's files name only in using directives (LoginManager, UIManager, Player,
// AIProc); nothing is used from them.
namespace CNetworkTCP { }
namespace CNetwork { }
namespace GameProtocol { }
namespace GameMsgPacket { }
namespace Shared { }
namespace AssemblyCSharp { }
