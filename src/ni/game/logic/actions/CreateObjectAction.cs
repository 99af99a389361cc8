using Components;
using Events;
using LevelLayers;
using ni.animation.mesh;
using ni.game.based;
using ni.serialization;
using ni.utils.str;

namespace ni.game.logic.actions
{
    /// <summary>
    /// Creates an entity of an animator ("animator", "sequence") at a dot of the owner ("dot"),
    /// on a layer ("layer"), with a Z offset ("zOffset") and optionally the owner's flip
    /// ("copyFlip").
    /// </summary>
    public class CreateObjectAction : ActionBase
    {
        public CreateObjectAction(JsonSerializer data) : base(data)
        {
        }

        public Str getDot()
        {
            return myData.getStr("dot");
        }

        public bool getCopyFlip()
        {
            return myData.getBool("copyFlip", false);
        }

        public float getZOffset()
        {
            return myData.getFloat("zOffset", 0f);
        }

        /// <summary>
        /// Creates the entity; with addToLevel it is also added to the current level.
        /// </summary>
        public EntityBase createNewEntity(bool addToLevel)
        {
            Str sequence = myData.has("sequence") ? myData.getStr("sequence") : null;
            EditablePart e = EELevelObject.createEntityForAnimator(myData.getStr("animator"), sequence, null, SequenceSwitchType.Normal);
            EELevelObject level = ni.game.based.LevelObject.getLevelObject() as EELevelObject;
            if (addToLevel && level != null)
            {
                level.addEntity(myData.getInt("layer", 0), e);
                level.updateZOrder();
            }
            return e;
        }

        /// <summary>
        /// Creates the entity in the level at the owner's position.
        /// </summary>
        public override void execute(EditablePart owner)
        {
            EntityObjectLink source = owner.getComponent<EntityObjectLink>(EntityObjectLink.Key);
            EntityObjectLink created = createNewEntity(true).getComponent<EntityObjectLink>(EntityObjectLink.Key);
            created.X = source.X;
            created.Y = source.Y;
            if (getCopyFlip() && source.getScaleX() < 0f)
                created.setScaleX(-created.getScaleX());
        }
    }
}
