/*
 * Dispatches numbered UI events to handlers and tracks a single active UI layer. Subclasses give
 * the event and layer counts, register handlers with AddFunc, and pair each event with a check
 * layer and a set layer through SetLayerMap. Call runs an event's handler only when its check
 * layer is active or is ManualLayer, and then switches to its set layer. Awake publishes the
 * instance and sizes the handler array; Start builds the layer table, registers, maps and
 * activates layer 0, in that order.
 */
using UnityEngine;
using System.Collections;

using static Fensanix.ANewGDR;
using Fensanix;

//using PacketClass;

namespace Torvaria
{
    public abstract class AUITriggerManager : MonoBehaviour
    {
        //======================
        //引数経由で型を渡してはならない
        //======================

        protected abstract int NumEvents
        {
            get;
        }

        protected abstract int NumLayers
        {
            get;
        }

        protected abstract void RegisterFuncs();

        protected abstract void SetupLayerMap();

        public const int ManualLayer = -1;

        void Awake()
        {
            instAUITriggerManager = this;
            funcs = new OnEvent[NumEvents];
        }

        Hashtable layerStates = new Hashtable();
        Hashtable layerWithUIEvent = new Hashtable();
        /// <summary>
        /// Starts below ManualLayer so that the SetLayer(0) in Start is not skipped as a repeat.
        /// </summary>
        int lastLayer = ManualLayer - 1;

        protected class DoubleLayer
        {
            public readonly int checkLayer;
            public readonly int setLayer;

            public DoubleLayer(int _checkLayer, int _setLayer)
            {
                this.checkLayer = _checkLayer;
                this.setLayer = _setLayer;
            }
        }

        static AUITriggerManager instAUITriggerManager = null;

        public static AUITriggerManager Inst
        {
            get
            {
                return instAUITriggerManager;
            }
        }

        public int LastLayer
        {
            get
            {
                return lastLayer;
            }
        }

        protected delegate void OnEvent(object _param);
        protected OnEvent[] funcs;

        protected void AddFunc(int _index, OnEvent _func)
        {
            funcs[_index] = _func;
        }

        /// <summary>
        /// Creates keys 0 to NumLayers - 1; CheckLayer unboxes the stored value, so it expects a
        /// layer in that range.
        /// </summary>
        void InitLayerStates()
        {
            for (int i = 0; i < NumLayers; ++i)
            {
                layerStates.Add(i, false);
            }
        }

        void ClearLayerStates()
        {
            for (int i = 0; i < NumLayers; ++i)
            {
                layerStates[i] = false;
            }
        }

        void Start()
        {
            InitLayerStates();
            RegisterFuncs();
            SetupLayerMap();
            SetLayer(0);
        }

        /// <summary>
        /// Hashtable.Add throws on a second mapping for the same event, so each event is mapped
        /// once; IsAvailible and Call need an entry for every event they receive.
        /// </summary>
        protected void SetLayerMap(int _event, int _checkLayer, int _setLayer)
        {
            layerWithUIEvent.Add(_event, new DoubleLayer(_checkLayer, _setLayer));
        }

        /// <summary>
        /// Leaves exactly one layer of the table true; setting the current layer again does
        /// nothing.
        /// </summary>
        public void SetLayer(int _layer)
        {
            if (lastLayer == _layer)
            {
                return;
            }

            ClearLayerStates();
            layerStates[_layer] = true;
            lastLayer = _layer;
        }

        bool IsAvailible(int _iEvent)
        {
            DoubleLayer layer = layerWithUIEvent[_iEvent] as DoubleLayer;
            if (layer.checkLayer == ManualLayer)
            {
                return true;
            }

            return CheckLayer(layer.checkLayer);
        }

        public bool CheckLayer(int _layer)
        {
            return (bool)layerStates[_layer];
        }

        /// <summary>
        /// The handler runs before the layer switch, and a set layer of ManualLayer leaves the
        /// layer unchanged. For example, an event checked on 0 and set to 1 works only while layer
        /// 0 is active, and then makes layer 1 active.
        /// </summary>
        public void Call(int _event, object _param)
        {
            if (!IsAvailible(_event))
            {
                return;
            }

            funcs[_event](_param);

            DoubleLayer layer = layerWithUIEvent[_event] as DoubleLayer;
            if (layer.setLayer > ManualLayer)
            {
                SetLayer(layer.setLayer);
            }
        }
    }
}
