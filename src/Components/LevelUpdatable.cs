namespace Components {
/// <summary>
/// Something updated every frame while a level is on (LevelUpdateSystem).
/// </summary>
public abstract class LevelUpdatable {
    public abstract void update();
}
}
