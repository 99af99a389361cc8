using LevelLayers;
using ni.utils.str;

namespace Components {
/// <summary>
/// The unit's role in the work queue.
/// </summary>
public class RoleComponent : ComponentType {
    public static readonly int Key = indexOf(typeof(RoleComponent));
    public Role role;
}

public class Role {
    private readonly Str myRole;

    public Role(Str role) {
        myRole = role;
    }

    public Str getRole() { return myRole; }
}
}
