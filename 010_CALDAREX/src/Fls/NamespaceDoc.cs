namespace CALDAREX.Fls { class NamespaceDoc {}}
