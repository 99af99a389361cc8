using System;
using LevelLayers;

namespace Events {
/// <summary>
/// Carries an id and forwards every query to the pooled entity it wraps.
/// </summary>
public class EditablePart : EntityBase {
    private readonly EntityBase myEntity;

    public EditablePart(EntityBase entity, long id) : base(id) {
        myEntity = entity;
        // The wrapper and the wrapped entity both get the same id before the wrapped entity is
        // linked back to this wrapper.
        base.A(id);
        myEntity.A(id);
        myEntity.a();
        A(myEntity);
        myEntity.a(this);
    }

    public override EntityBase A() { return myEntity; }
    public override void a() { myEntity.a(); }
    public override int B() { return myEntity.B(); }
    public override EntityBase A(ComponentType component) { return myEntity.A(component); }
    public override ComponentType a(ComponentType component) { return myEntity.a(component); }
    public override ComponentType A(Type type) { return myEntity.A(type); }
    public override void b() { myEntity.b(); }
    public override bool a(Type type) { return myEntity.a(type); }
    public override bool A(LevelLayers.m family) { return myEntity.A(family); }
    public override bool A(int index) { return myEntity.A(index); }
    public override ni.utils.bits.Bits C() { return myEntity.C(); }
    public override ni.utils.bits.Bits c() { return myEntity.c(); }
}
}
