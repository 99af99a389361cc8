/*
 * Static helpers for an entity's animator camera, its behaviour blackboard and cloning an editable
 * part. Cloning has two paths: a part with a ButtonComponent is rebuilt as a new spot entity with
 * the same type, and any other part gets a new entity from the game world. That entity receives
 * fresh components carrying the source's plain values and copied dots, and a new view object made
 * like the original. Reading the blackboard tolerates a missing ActionsComponent, while writing to
 * it does not.
 */
using Components;
using Events;
using ni.animation;
using ni.animation.mesh;
using ni.game.based;
using ni.utils.str;

namespace LevelLayers {
public static class EntityUtils {
    public static void setCamera(EntityBase e, int camera) {
        var animation = e.getComponent<AnimationComponent>(AnimationComponent.Key);
        if (animation != null && animation.getAnimator() != null) animation.getAnimator().setCameraIndex(camera);
    }

    /// <summary>
    /// A new entity in the same world with copies of the components' plain values and dots, whose
    /// view is a new object made like the original (same animator, sequence and camera).
    /// </summary>
    public static EditablePart cloneEntity(EditablePart e) {
        var world = global::A.GameContext.Entities;
        var button = e.getComponent<ButtonComponent>(ButtonComponent.Key);
        if (button != null) {
            // A spot entity's objects are made anew, as for a spot of the level file.
            var spot = EELevelObject.createEntityForSpot(button.spot.getType());
            var spotLink = spot.getComponent<EntityObjectLink>(EntityObjectLink.Key);
            spotLink.copyFields(e.getComponent<EntityObjectLink>(EntityObjectLink.Key), false);
            spotLink.applyTransform();
            return spot;
        }
        // The clone is not in the world yet, so addComponent below triggers no family updates;
        // families see the complete clone once, at addEntity.
        var clone = (EditablePart) world.createEntity();
        var source = e.unwrap();
        // Component indices are handed out from 0 upward, so every attached component's index is
        // below count(); getAt gives null for free slots.
        for (var i = 0; i < ComponentType.count(); i++) {
            var component = source.getAt(i);
            if (component == null) continue;
            // copyFields with false copies only value, string and Str fields, so reference fields
            // such as the dot list stay those of the fresh component; dots are therefore copied
            // one by one below.
            var copy = world.createComponent<ComponentType>(component.GetType());
            copy.copyFields(component, false);
            var dots = component as DotComponent;
            for (var d = 0; dots != null && d < dots.getDots().size(); d++) ((DotComponent) copy).addDot(dots.getDots().get(d).copy());
            clone.addComponent(copy);
        }
        var link = clone.getComponent<EntityObjectLink>(EntityObjectLink.Key);
        var sourceLink = e.getComponent<EntityObjectLink>(EntityObjectLink.Key);
        // A view is made only when the source part has an object; otherwise the clone keeps
        // whatever link values were copied.
        if (link != null && sourceLink.getObject() != null) {
            var view = cloneObject(sourceLink.getObject());
            view.transform.SetParent(sourceLink.getObject().transform.parent, false);
            // SetObject takes the new object's transform; the copied values are then restored.
            link.SetObject(view);
            link.copyFields(sourceLink, false);
            link.applyTransform();
            var animation = clone.getComponent<AnimationComponent>(AnimationComponent.Key);
            if (animation != null) animation.SetAnimator(view as MeshAnimator);
        }
        // Added last, so the world and its families first see the entity with all its components
        // attached.
        world.addEntity(clone);
        return clone;
    }

    /// <summary>
    /// A plain object copy keeps only the name; an animator is rebuilt from its resource name with
    /// the source's current sequence and camera.
    /// </summary>
    private static BaseObject cloneObject(BaseObject view) {
        var animator = view as MeshAnimator;
        if (animator == null) {
            var copy = BaseObject.createObject<BaseObject>();
            copy.name = view.name;
            return copy;
        }
        var result = (MeshAnimator) AnimatorRegistry.createFromResource(animator.getName(), false, false, false);
        result.setSequence(animator.getCurrentSequenceName(false), SequenceSwitchType.Normal);
        result.setCameraIndex(animator.getCameraIndex());
        return result;
    }

    public static object getObjectFromBlackboard(EntityBase e, Str key) {
        var actions = e.getComponent<ActionsComponent>(ActionsComponent.Key);
        // Null when the entity has no ActionsComponent.
        return actions == null ? null : actions.blackboard.getValue(key);
    }

    public static void setBlackboardValue(EntityBase e, Str key, object value) {
        // Expects the entity to have an ActionsComponent.
        e.getComponent<ActionsComponent>(ActionsComponent.Key).blackboard.setValue(key, value);
    }
}
}
