// The game's window namespace: views name it in their using lines; the screen fade they call lives in
// Mage.Effects.
namespace Mage.Windows { }
