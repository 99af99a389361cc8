using System;
using LevelLayers;

namespace Events {
/// <summary>
/// Carries an id and forwards every query to the pooled entity it wraps.
/// </summary>
public class EditablePart : EntityBase {
    private readonly EntityBase myEntity;

    public EditablePart(EntityBase h, long p) : base(p) {
        myEntity = h;
        // The wrapper and the wrapped entity both get the same id before the wrapped entity is
        // linked back to this wrapper.
        base.A(p);
        myEntity.A(p);
        myEntity.a();
        A(myEntity);
        myEntity.a(this);
    }

    public override EntityBase A() { return myEntity; }
    public override void a() { myEntity.a(); }
    public override int B() { return myEntity.B(); }
    public override EntityBase A(ComponentType h) { return myEntity.A(h); }
    public override ComponentType a(ComponentType h) { return myEntity.a(h); }
    public override ComponentType A(Type h) { return myEntity.A(h); }
    public override void b() { myEntity.b(); }
    public override bool a(Type h) { return myEntity.a(h); }
    public override bool A(LevelLayers.m h) { return myEntity.A(h); }
    public override bool A(int h) { return myEntity.A(h); }
    public override ni.utils.bits.Bits C() { return myEntity.C(); }
    public override ni.utils.bits.Bits c() { return myEntity.c(); }
}
}
