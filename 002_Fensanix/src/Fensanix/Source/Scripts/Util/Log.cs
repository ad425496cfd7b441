/*
 * Routes static Info, Warning, Error and Exception calls to four swappable printers held in static
 * fields. Assign fills all four from an AAssignParam factory. With Dummy the printers discard
 * everything; with Unity they forward to the matching UnityEngine.Debug methods. Until Assign runs
 * the fields are null, so any logging call made before it throws a NullReferenceException.
 */
using UnityEngine;

namespace Fensanix {
    public static class Log {
        /*!
         * \brief Log implementation
         */
        public interface IImp {
            void Print(object _message);
            /// <summary>
            /// Object resolves to UnityEngine.Object, since only UnityEngine is imported. Unity
            /// uses this context to highlight the object in the editor when the log entry is
            /// selected.
            /// </summary>
            void Print(object _message, Object _context);
        }
        
        public interface IImpExc {
            /// <summary>
            /// Exceptions get their own interface because their printers take a System.Exception
            /// rather than a message.
            /// </summary>
            void Print(System.Exception _exception);
            void Print(System.Exception _exception, Object _context);
        }
        
        /*!
         * \brief convension assignment
         */
        public abstract class AAssignParam {
            /// <summary>
            /// Each factory method builds the printer for one severity, so Assign can install a
            /// whole family of printers in one call.
            /// </summary>
            public abstract IImp CreateImpInfo();
            public abstract IImp CreateImpWarning();
            public abstract IImp CreateImpError();
            public abstract IImpExc CreateImpException();
        }
        
        /*!
         * \brief Dummy Log implementation
         */
        public static class Dummy {
            public class Imp : IImp {
                /// <summary>
                /// Both overloads discard their input, so installing Dummy silences all logging.
                /// </summary>
                public void Print(object _message) {}
                public void Print(object _message, Object _context) {}
            }
            
            public class ImpException : IImpExc {
                public void Print(System.Exception _exception) {}
                public void Print(System.Exception _exception, Object _context) {}
            }
            
            public class AssignParam : AAssignParam {
                public override IImp CreateImpInfo()       { return new Imp(); }
                public override IImp CreateImpWarning()    { return new Imp(); }
                public override IImp CreateImpError()      { return new Imp(); }
                public override IImpExc CreateImpException() { return new ImpException(); }
            }
        }
        
        /*!
         * \brief UnityEngine log implementation
         */
        public static class Unity {
            // DebugXxx classes have prefix, 'Debug' to distingush from source Unity class , 'UnityEngine.Debug'
            public class DebugInfo : IImp {
                /// <summary>
                /// Each Debug class maps one severity to the matching UnityEngine.Debug method,
                /// with or without context.
                /// </summary>
                public void Print(object _message) { UnityEngine.Debug.Log(_message); }
                public void Print(object _message, Object _context) { UnityEngine.Debug.Log(_message, _context); }
            }
            public class DebugWarning : IImp {
                public void Print(object _message) { UnityEngine.Debug.LogWarning(_message); }
                public void Print(object _message, Object _context) { UnityEngine.Debug.LogWarning(_message, _context); }
            }
            public class DebugError : IImp {
                public void Print(object _message) { UnityEngine.Debug.LogError(_message); }
                public void Print(object _message, Object _context) { UnityEngine.Debug.LogError(_message, _context); }
            }
            public class DebugException : IImpExc {
                public void Print(System.Exception _exception) { UnityEngine.Debug.LogException(_exception); }
                public void Print(System.Exception _exception, Object _context) { UnityEngine.Debug.LogException(_exception, _context); }
            }
            public class AssignParam : AAssignParam {
                public override IImp CreateImpInfo()        { return new DebugInfo(); }
                public override IImp CreateImpWarning()     { return new DebugWarning(); }
                public override IImp CreateImpError()       { return new DebugError(); }
                public override IImpExc CreateImpException() { return new DebugException(); }
            }
        }
        
        /// <summary>
        /// These fields are public and static, so a single severity can also be replaced directly
        /// after Assign, for example to silence only Info.
        /// </summary>
        public static IImp impInfo;
        public static IImp impWarning;
        public static IImp impError;
        public static IImpExc impException;
          
        public static void Info(object _message) { impInfo.Print(_message); }
        public static void Info(object _message, Object _context) { impInfo.Print(_message, _context); }
        public static void Warning(object _message) { impWarning.Print(_message); }
        public static void Warning(object _message, Object _context) { impWarning.Print(_message, _context); }
        public static void Error(object _message) { impError.Print(_message); }
        public static void Error(object _message, Object _context) { impError.Print(_message, _context); }
        
        public static void Exception(System.Exception _exception) { impException.Print(_exception); }
        public static void Exception(System.Exception _exception, Object _context) { impException.Print(_exception, _context); }
        
        /// <summary>
        /// Replaces all four printers at once; call it before any logging, for example
        /// Log.Assign(new Log.Unity.AssignParam()) at startup.
        /// </summary>
        public static void Assign(AAssignParam _p) {
            impInfo = _p.CreateImpInfo();
            impWarning = _p.CreateImpWarning();
            impError = _p.CreateImpError();
            impException = _p.CreateImpException();
        }
    }
}
