// The namespace GUI_Reactions_New names in a using line; nothing of it is used.
namespace GameCore { }
