/*
 * Concrete argument holders for the ABaseArguments Get/Set pair, each showing its fields in the
 * AdvancedInspector view. Get packs the fields into a new object array in a fixed slot order, and
 * Set reads the same slots back in the same order, so Set(Get()) restores every field. Value-type
 * slots are unboxed with direct casts and throw on a wrong or null element. Array slots accept
 * null, and slots read with as become null on a mismatch. Set also throws when the array is
 * shorter than the class needs.
 */
using System;
using AdvancedInspector;
using UnityEngine;

namespace Torvaria
{
    // none
    public class Arg : ABaseArguments
    {
        #region implemented abstract members of ABaseArguments

        /// <summary>
        /// Returns null rather than an empty array, so callers must handle a null result for this
        /// holder.
        /// </summary>
        public override object[] Get()
        {
            return null;
        }

        /// <summary>
        /// Accepts any input, including null, and changes nothing.
        /// </summary>
        public override void Set(object[] _params)
        {
        }

        #endregion
    }

    /// <summary>
    /// One slot: Get returns {check}, and Set unboxes slot 0, so a null element throws
    /// NullReferenceException and a non-bool one InvalidCastException.
    /// </summary>
    public class ArgBoolean : ABaseArguments
    {
        [Inspect]
        public bool check;

        public override object[] Get()
        {
            return new object[] { check };
        }

        public override void Set(object[] _params)
        {
            check = (bool)_params[0];
        }
    }

    /// <summary>
    /// Slot 0 must hold a boxed int exactly; a boxed long or short fails the unboxing cast even
    /// when the value would fit.
    /// </summary>
    public class ArgInt32 : ABaseArguments
    {
        [Inspect]
        public int value;

        public override object[] Get()
        {
            return new object[] { value };
        }

        public override void Set(object[] _params)
        {
            value = (int)_params[0];
        }
    }

    /// <summary>
    /// Two ints in declaration order: value1 = 3 and value2 = 7 give Get {3, 7}, and Set({3, 7})
    /// restores both.
    /// </summary>
    public class ArgInt32Int32 : ABaseArguments
    {
        [Inspect]
        public int value1;
        [Inspect]
        public int value2;

        public override object[] Get()
        {
            return new object[] { value1, value2 };
        }

        public override void Set(object[] _params)
        {
            value1 = (int)_params[0];
            value2 = (int)_params[1];
        }
    }

    /// <summary>
    /// Slot 0 is the int and slot 1 the flag; passing them swapped makes the first cast throw
    /// before any field changes.
    /// </summary>
    public class ArgInt32Boolean : ABaseArguments
    {
        [Inspect]
        public int value;
        [Inspect]
        public bool check;

        public override object[] Get()
        {
            return new object[] { value, check };
        }

        public override void Set(object[] _params)
        {
            value = (int)_params[0];
            check = (bool)_params[1];
        }
    }

    /// <summary>
    /// Get wraps the targets array itself, not a copy, so changing its elements through the result
    /// changes this component's array.
    /// </summary>
    public class ArgObject : ABaseArguments
    {
        [Inspect]
        public UnityEngine.Object[] targets;

        public override object[] Get()
        {
            return new object[] { targets };
        }

        /// <summary>
        /// The array cast lets a null slot through and accepts any array whose element type derives
        /// from UnityEngine.Object, such as a GameObject[].
        /// </summary>
        public override void Set(object[] _params)
        {
            targets = (UnityEngine.Object[])_params[0];
        }
    }

    /// <summary>
    /// Two independent target arrays in slots 0 and 1; either may be null without Set failing.
    /// </summary>
    public class ArgObjectObject : ABaseArguments
    {
        [Inspect]
        public UnityEngine.Object[] targets;
        [Inspect]
        public UnityEngine.Object[] targets2;

        public override object[] Get()
        {
            return new object[] { targets, targets2 };
        }

        public override void Set(object[] _params)
        {
            targets = (UnityEngine.Object[])_params[0];
            targets2 = (UnityEngine.Object[])_params[1];
        }
    }

    /// <summary>
    /// Slot 2 must be a boxed float; a boxed double fails the unboxing cast after both arrays have
    /// already been assigned.
    /// </summary>
    public class ArgObjectObjectSingle : ABaseArguments
    {
        [Inspect]
        public UnityEngine.Object[] targets;
        [Inspect]
        public UnityEngine.Object[] targets2;
        [Inspect]
        public float value;

        public override object[] Get()
        {
            return new object[] { targets, targets2, value };
        }

        public override void Set(object[] _params)
        {
            targets = (UnityEngine.Object[])_params[0];
            targets2 = (UnityEngine.Object[])_params[1];
            value = (float)_params[2];
        }
    }

    /// <summary>
    /// Targets in slot 0 and a flag in slot 1; a missing slot 1 throws IndexOutOfRangeException
    /// after targets is already replaced.
    /// </summary>
    public class ArgObjectBoolean : ABaseArguments
    {
        [Inspect]
        public UnityEngine.Object[] targets;
        [Inspect]
        public bool check;

        public override object[] Get()
        {
            return new object[] { targets, check };
        }

        public override void Set(object[] _params)
        {
            targets = (UnityEngine.Object[])_params[0];
            check = (bool)_params[1];
        }
    }

    /// <summary>
    /// Three slots in order: targets, flag, float; check = true and value = 0.5 give {targets,
    /// true, 0.5f}.
    /// </summary>
    public class ArgObjectBooleanSingle : ABaseArguments
    {
        [Inspect]
        public UnityEngine.Object[] targets;
        [Inspect]
        public bool check;
        [Inspect]
        public float value;

        public override object[] Get()
        {
            return new object[] { targets, check, value };
        }

        public override void Set(object[] _params)
        {
            targets = (UnityEngine.Object[])_params[0];
            check = (bool)_params[1];
            value = (float)_params[2];
        }
    }

    /// <summary>
    /// Targets plus one int; Set assigns in slot order, so a bad slot 1 still leaves the new
    /// targets in place.
    /// </summary>
    public class ArgObjectInt32 : ABaseArguments
    {
        [Inspect]
        public UnityEngine.Object[] targets;
        [Inspect]
        public int value;

        public override object[] Get()
        {
            return new object[] { targets, value };
        }

        public override void Set(object[] _params)
        {
            targets = (UnityEngine.Object[])_params[0];
            value = (int)_params[1];
        }
    }

    /// <summary>
    /// Targets followed by two ints, value1 in slot 1 and value2 in slot 2.
    /// </summary>
    public class ArgObjectInt32Int32 : ABaseArguments
    {
        [Inspect]
        public UnityEngine.Object[] targets;
        [Inspect]
        public int value1;
        [Inspect]
        public int value2;

        public override object[] Get()
        {
            return new object[] { targets, value1, value2 };
        }

        public override void Set(object[] _params)
        {
            targets = (UnityEngine.Object[])_params[0];
            value1 = (int)_params[1];
            value2 = (int)_params[2];
        }
    }

    /// <summary>
    /// Slot 1 unboxes as int and slot 2 as float, so a boxed int in slot 2 throws.
    /// </summary>
    public class ArgObjectInt32Single : ABaseArguments
    {
        [Inspect]
        public UnityEngine.Object[] targets;
        [Inspect]
        public int value;
        [Inspect]
        public float value2;

        public override object[] Get()
        {
            return new object[] { targets, value, value2 };
        }

        public override void Set(object[] _params)
        {
            targets = (UnityEngine.Object[])_params[0];
            value = (int)_params[1];
            value2 = (float)_params[2];
        }
    }

    /// <summary>
    /// Targets plus one float; value = 2 gives {targets, 2f}.
    /// </summary>
    public class ArgObjectSingle : ABaseArguments
    {
        [Inspect]
        public UnityEngine.Object[] targets;
        [Inspect]
        public float value;

        public override object[] Get()
        {
            return new object[] { targets, value };
        }

        public override void Set(object[] _params)
        {
            targets = (UnityEngine.Object[])_params[0];
            value = (float)_params[1];
        }
    }

    /// <summary>
    /// Targets and two floats; both are unboxed, so each slot needs a boxed float, not a double or
    /// int.
    /// </summary>
    public class ArgObjectSingleSingle : ABaseArguments
    {
        [Inspect]
        public UnityEngine.Object[] targets;
        [Inspect]
        public float value1;
        [Inspect]
        public float value2;

        public override object[] Get()
        {
            return new object[] { targets, value1, value2 };
        }

        public override void Set(object[] _params)
        {
            targets = (UnityEngine.Object[])_params[0];
            value1 = (float)_params[1];
            value2 = (float)_params[2];
        }
    }

    /// <summary>
    /// Four slots: targets, the float value1, then the ints value2 and value3; Set needs at least
    /// four elements.
    /// </summary>
    public class ArgObjectSingleInt32Int32 : ABaseArguments
    {
        [Inspect]
        public UnityEngine.Object[] targets;
        [Inspect]
        public float value1;
        [Inspect]
        public int value2;
        [Inspect]
        public int value3;

        public override object[] Get()
        {
            return new object[] { targets, value1, value2, value3 };
        }

        public override void Set(object[] _params)
        {
            targets = (UnityEngine.Object[])_params[0];
            value1 = (float)_params[1];
            value2 = (int)_params[2];
            value3 = (int)_params[3];
        }
    }

    /// <summary>
    /// color starts white, so a freshly added component returns Color.white in slot 2 until edited
    /// or Set.
    /// </summary>
    public class ArgObjectSingleColor : ABaseArguments
    {
        [Inspect]
        public UnityEngine.Object[] targets;
        [Inspect]
        public float value;
        [Inspect]
        public Color color = Color.white;

        public override object[] Get()
        {
            return new object[] { targets, value, color };
        }

        public override void Set(object[] _params)
        {
            targets = (UnityEngine.Object[])_params[0];
            value = (float)_params[1];
            color = (Color)_params[2];
        }
    }

    /// <summary>
    /// The second target array comes last, in slot 3, after the float and the colour.
    /// </summary>
    public class ArgObjectSingleColorObject : ABaseArguments
    {
        [Inspect]
        public UnityEngine.Object[] targets;
        [Inspect]
        public float value;
        [Inspect]
        public Color color = Color.white;
        [Inspect]
        public UnityEngine.Object[] targets2;

        public override object[] Get()
        {
            return new object[] { targets, value, color, targets2 };
        }

        public override void Set(object[] _params)
        {
            targets = (UnityEngine.Object[])_params[0];
            value = (float)_params[1];
            color = (Color)_params[2];
            targets2 = (UnityEngine.Object[])_params[3];
        }
    }

    /// <summary>
    /// The string slot uses a reference cast, so null is accepted but a non-string element throws
    /// InvalidCastException.
    /// </summary>
    public class ArgObjectString : ABaseArguments
    {
        [Inspect]
        public UnityEngine.Object[] targets;
        [Inspect]
        public string text;

        public override object[] Get()
        {
            return new object[] { targets, text };
        }

        public override void Set(object[] _params)
        {
            targets = (UnityEngine.Object[])_params[0];
            text = (string)_params[1];
        }
    }

    /// <summary>
    /// Targets plus an array of EventOnChangeHP entries; slot 1 is read with as, so a wrong type
    /// leaves funcData null instead of throwing.
    /// </summary>
    public class ArgObjectEventOnChangeHP : ABaseArguments
    {
        [Inspect]
        public UnityEngine.Object[] targets;
        [ConstructorAttribute ("InvokeConstructor")]
        [Inspect]
        public EventOnChangeHP[] funcData;

        /// <summary>
        /// The ConstructorAttribute on funcData names this method for creating new elements, each
        /// built with this component's Owner.
        /// </summary>
        private EventOnChangeHP InvokeConstructor()
        {
            return new EventOnChangeHP(Owner);
        }

        public override object[] Get()
        {
            return new object[] { targets, funcData };
        }

        public override void Set(object[] _params)
        {
            targets = (UnityEngine.Object[])_params[0];
            funcData = _params[1] as EventOnChangeHP[];
        }
    }

    /// <summary>
    /// The option slot uses as, so an element that is not a ShakePosition sets option to null
    /// without an exception.
    /// </summary>
    public class ArgObjectShakePosition : ABaseArguments
    {
        [Inspect]
        public UnityEngine.Object[] targets;
        [Inspect]
        public ShakePosition option;

        public override object[] Get()
        {
            return new object[] { targets, option };
        }

        public override void Set(object[] _params)
        {
            targets = (UnityEngine.Object[])_params[0];
            option = _params[1] as ShakePosition;
        }
    }

    /// <summary>
    /// Slot order is targets, text, then the float value, e.g. {targets, "x", 1f}.
    /// </summary>
    public class ArgObjectStringSingle : ABaseArguments
    {
        [Inspect]
        public UnityEngine.Object[] targets;
        [Inspect]
        public string text;
        [Inspect]
        public float value;

        public override object[] Get()
        {
            return new object[] { targets, text, value };
        }

        public override void Set(object[] _params)
        {
            targets = (UnityEngine.Object[])_params[0];
            text = (string)_params[1];
            value = (float)_params[2];
        }
    }

    /// <summary>
    /// pivot is read with as, so anything other than a Transform, including a GameObject, leaves it
    /// null.
    /// </summary>
    public class ArgObjectStringTransform : ABaseArguments
    {
        [Inspect]
        public UnityEngine.Object[] targets;
        [Inspect]
        public string text;
        [Inspect]
        public Transform pivot;

        public override object[] Get()
        {
            return new object[] { targets, text, pivot };
        }

        public override void Set(object[] _params)
        {
            targets = (UnityEngine.Object[])_params[0];
            text = (string)_params[1];
            pivot = _params[2] as Transform;
        }
    }

    /// <summary>
    /// Targets, text and a flag; slot 2 must be a boxed bool.
    /// </summary>
    public class ArgObjectStringBoolean : ABaseArguments
    {
        [Inspect]
        public UnityEngine.Object[] targets;
        [Inspect]
        public string text;
        [Inspect]
        public bool check;

        public override object[] Get()
        {
            return new object[] { targets, text, check };
        }

        public override void Set(object[] _params)
        {
            targets = (UnityEngine.Object[])_params[0];
            text = (string)_params[1];
            check = (bool)_params[2];
        }
    }

    /// <summary>
    /// Slot 2 must be a boxed Color; color defaults to white until set.
    /// </summary>
    public class ArgObjectStringColor : ABaseArguments
    {
        [Inspect]
        public UnityEngine.Object[] targets;
        [Inspect]
        public string text;
        [Inspect]
        public Color color = Color.white;

        public override object[] Get()
        {
            return new object[] { targets, text, color };
        }

        public override void Set(object[] _params)
        {
            targets = (UnityEngine.Object[])_params[0];
            text = (string)_params[1];
            color = (Color)_params[2];
        }
    }
}
