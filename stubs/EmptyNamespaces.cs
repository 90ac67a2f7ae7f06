// Stand-ins for UnityEngine.SceneManagement and the cakeslice outline effect: the scripts import them
// but call nothing in them, so each is an empty namespace.
namespace UnityEngine.SceneManagement { }

namespace cakeslice { }
