/*
 * Gives the file name recorded in a game object descriptor.
 */
namespace ni.game.logic
{
    public class GameDataModel
    {
        public string getGameObjectDescriptorFileName(GameObjectDescriptor descriptor)
        {
            return descriptor.getFileName();
        }
    }
}
