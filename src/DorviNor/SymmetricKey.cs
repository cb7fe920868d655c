/*
 * Holds a symmetric key and its initialization vector as two byte arrays. It does no checking or
 * copying of either value.
 */
using System;

namespace DorviNor
{
    public class SymmetricKey
    {
        // The binary symmetric key.
        private Byte[] key;

        // The binary initialization vector.
        private Byte[] vector;

        // Initializes a new instance of the DorviNor.SymmetricKey class.
        public SymmetricKey()
        {
        }

        // Gets or sets the binary symmetric key.
        public Byte[] Key
        {
            get
            {
                return key;
            }
            set
            {
                // The array is kept by reference, so later changes the caller makes to it show
                // through Key.
                key = value;
            }
        }

        // Gets or sets the binary initialization vector.
        public Byte[] Vector
        {
            get
            {
                return vector;
            }
            set
            {
                vector = value;
            }
        }
    }
}
