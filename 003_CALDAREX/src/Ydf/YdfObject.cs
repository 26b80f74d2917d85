/*
 * Adds an unsigned short sin to a named object; the name-only constructor sets it to zero.
 */
namespace CALDAREX.Ydf {
  public class YdfObject : NamedObject {

    internal ushort sin;

    public ushort Sin {
      get {
        return sin;
      }
    }

    internal YdfObject(string name, ushort sin)
      : base(name) {
      this.sin = sin;
    }

    internal YdfObject(string name)
      : base(name) {
      this.sin = 0;
    }
  }
}
