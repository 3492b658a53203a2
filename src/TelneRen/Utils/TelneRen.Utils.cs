// Imported by LevelEndUI.cs; no type of src is declared in it.
namespace TelneRen.Utils
{
}
