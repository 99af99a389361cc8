namespace ni.game.logic
{
    /// <summary>
    /// Source of the game data model (GameContext.getGameDataSource()).
    /// </summary>
    public class GameDataSource
    {
        private readonly GameDataModel myModel = new GameDataModel();

        public GameDataModel getGameDataModel()
        {
            return myModel;
        }
    }
}
