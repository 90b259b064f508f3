// Namespaces that the scripts import but that hold nothing they use.
namespace P31RestKit { }
namespace GUIStateEnum { }
namespace GUIDefinition { }
namespace VMDataStruct { }
namespace GameEnum { }
