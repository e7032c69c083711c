// Stand-in for the Android ad SDK's namespaces ADS and MG: the game names them only in using lines and
// reaches the SDK through YAdsController's Java calls.
namespace ADS { }
namespace MG { }
