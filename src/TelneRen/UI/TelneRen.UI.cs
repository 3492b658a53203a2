// Imported by LevelSelectUI.cs; no type of src is declared in it.
namespace TelneRen.UI
{
}
