// Stands in for FullInspector (Unity Asset Store inspector/serialization library): editor-side types that src/FullInspector's interfaces name; empty, nothing in the game uses them.
namespace FullInspector
{
    public class fiGraphMetadata { }
    public class InspectedProperty { }
    public class InspectedMethod { }
    public class tkControlEditor { }
}

namespace FullInspector.Internal
{
    public class fiUnityObjectReference { }
}
