// Namespaces that some files import but that hold nothing.
namespace Games.Fighters {}
namespace LanreLio {}
