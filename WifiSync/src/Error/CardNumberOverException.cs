/*
 * Exception that carries five card-count figures (maximum, current, trash, added and
 * update-trash). They are set once in the constructor and can only be read afterwards.
 */
using System;

namespace WifiSync.Error {
    public class CardNumberOverException : ApplicationException {
        public int Max {
            get;
            private set;
        }

        public int Current {
            get;
            private set;
        }

        public int Trash {
            get;
            private set;
        }

        public int Add {
            get;
            private set;
        }

        public int UpdateTrash {
            get;
            private set;
        }

        /// <summary>
        /// No message is passed to the base class, so callers get the figures only through the
        /// properties.
        /// </summary>
        public CardNumberOverException(int max, int current, int trash, int add, int updateTrash) {
            this.Max = max;
            this.Current = current;
            this.Trash = trash;
            this.Add = add;
            this.UpdateTrash = updateTrash;
        }
    }
}
