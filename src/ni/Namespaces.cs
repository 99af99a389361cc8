// Framework namespaces that src/ imports but takes no type from; declared empty so the imports resolve.
namespace ni.dump { }
namespace ni.exception { }
namespace ni.collections { }
namespace ni.settings { }
namespace ni.game.based.ui.minitab { }
namespace ni.game.controllers { }
namespace ni.game.LevelObject { }
namespace ni.game.sound { }
namespace ni.game.text { }
namespace ni.game.ws { }
namespace ni.geometry { }
namespace ni.mgmt { }
namespace ni.protocols { }
namespace ni.utils.debug.gizmos { }
