using System;
using System.Runtime.Serialization;

namespace Commons
{
	/**
	 * Clase para evitar los cheats en el juego, posee las mismas funciones y variables que la clase SafeInteger
	 * pero preparada para guardar valores long.
	 */
	[Serializable]
	public class SafeLong : ISerializable
	{
		/*
		 * Indica el desplazamiento para no guardar el valor que puede ser utilizad por algun cheater */
		private int _mask;
		
		/*
		 * Guarda el valor real combinado con la mascara, esto es para evitar el facil acceso del valor
		 * por programas de cheat.
		 * 
		 * Ej: 
		 * 		_safeValue = _mask + value + 7
		 * 
		 */
		private long _safeValue;

		public SafeLong(int n)
		{
		    this.Number = n;
		}

		public SafeLong(long n)
		{
		    this.Number = n;
		}

	    protected SafeLong(SerializationInfo info, StreamingContext context) 
	    {
			// Only the mask ("m") and the masked value ("s") are serialized, so the plain number
			// never appears in the stream.
			_mask = info.GetInt32("m");
			_safeValue = info.GetInt64("s");
	    }
		
		public long Number {
			get {
				return _safeValue - _mask - 7;
			}
			set 
			{
				// Every write picks a new mask, so the stored field changes even when the value
				// does not. For example, with mask 100 and value 5, the stored value is 112, and
				// reading gives 112 - 100 - 7 = 5.
				_mask = RandomUtils.Instance.FastInt( 18045 );
				_safeValue = _mask + value + 7;
			}
		}
		
		public virtual void GetObjectData (SerializationInfo info, StreamingContext context) {
			info.AddValue("m", _mask);
			info.AddValue("s", _safeValue);
		}
		
		public bool IsZero() {
			return this.Number == 0;
		}

		public void Add(int other)
		{
			Number = Number + other;
		}

		public void Add(SafeInteger other)
		{
			Number = Number + other.Number;
		}

		public void Substract(SafeInteger other)
		{
			Add( - other.Number);
		}

		public void Substract(int other)
		{
			Add( - other);
		}
	}
}
