/*
 * Stores a name set at construction and exposes it read-only.
 */
namespace CALDAREX {
  public class NamedObject {
    internal string name;

    public NamedObject(string name) {
      this.name = name;
    }
    public string Name {
      get {
        return name;
      }
    }
  }
}
