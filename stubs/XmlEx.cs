// Stand-in for the namespace KI.ProgramEx.XmlEx of the host program, which Algorithm.cs names but
// does not use; an empty declaration, compiled into the library itself, lets that using compile.
namespace KI.ProgramEx.XmlEx
{
}
