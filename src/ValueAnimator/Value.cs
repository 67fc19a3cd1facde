/*
 * The base for animated values. getId hashes the concrete type name once and caches it, so all
 * instances of one type share an id, and ValAnimator keys animations by transform plus this id.
 */
using UnityEngine;

namespace ValueAnimator{
    public abstract class Value {

        protected bool inited = false;
        int _id;

        protected Value() {
        }

        public virtual int getId() {
            if (_id == 0) {
                _id = Animator.StringToHash(GetType().Name);
            }
            return _id;
        }

        public virtual void end(Data context) {
        }

        public virtual void start(Data context) {
        }

        public abstract void proccess(Data context);
    }
}
