/*
 * Wraps a pooled entity so the wrapper can be handed out while every component, family and bit
 * query is forwarded to the inner entity. The constructor resets the inner entity and then links
 * the two objects both ways: setWrapped points the wrapper at the entity, and setWrapper points
 * the entity back. unwrap returns the inner entity, and EntityFactory uses it when adding entities
 * to or removing them from the world.
 */
using System;
using LevelLayers;

namespace Events {
public class EditablePart : EntityBase {
    private readonly EntityBase myEntity;

    public EditablePart(EntityBase entity, long id) : base(id) {
        myEntity = entity;
        // The wrapper and the wrapped entity both get the same id before the wrapped entity is
        // linked back to this wrapper.
        base.setId(id);
        myEntity.setId(id);
        myEntity.reset();
        setWrapped(myEntity);
        myEntity.setWrapper(this);
    }

    public override EntityBase unwrap() { return myEntity; }
    public override void reset() { myEntity.reset(); }
    public override int getComponentCount() { return myEntity.getComponentCount(); }
    public override EntityBase addComponent(ComponentType component) { return myEntity.addComponent(component); }
    public override ComponentType removeComponent(ComponentType component) { return myEntity.removeComponent(component); }
    public override ComponentType getComponent(Type type) { return myEntity.getComponent(type); }
    public override void removeAllComponents() { myEntity.removeAllComponents(); }
    public override bool hasComponent(Type type) { return myEntity.hasComponent(type); }
    public override bool matches(LevelLayers.Family family) { return myEntity.matches(family); }
    public override bool hasComponentAt(int index) { return myEntity.hasComponentAt(index); }
    public override ni.utils.bits.Bits getComponentBits() { return myEntity.getComponentBits(); }
    public override ni.utils.bits.Bits getFamilyBits() { return myEntity.getFamilyBits(); }
}
}
