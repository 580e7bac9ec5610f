/*
 * Implements first-order uncertainty propagation: an UncNumber holds a value and a list of
 * DependsOn entries, each pairing an input (id, description, inverse degrees of freedom) with a
 * sensitivity called Jacobi. Operators and math functions compute the result value and the partial
 * derivatives with respect to each operand. They pass both, with the operands' dependency lists,
 * to DependsOn.ChainRule through the private constructors or Init, and the result becomes the new
 * number's list. StdUnc, IDof and coverage intervals are all derived from that list. The list is
 * stored as XML and in a versioned binary layout, and both readers assign it through the
 * Dependencies setter, which sorts it by InternalId.
 */
using System;
using System.ComponentModel;
namespace Sellania.UncLib.LinProp
{
	/// <summary>
	/// Uncertainty arithmetic variable concept.
	/// Generalized dependecies stored in internal member arrays.
	/// Automatically valid for any number of circular operations.
	/// </summary>
	[System.Serializable]
	public struct UncNumber :
        Sellania.UncLib.Core.Unc.Interface.IRealUncNumber<UncNumber>,
        Core.Interface.IRealNumber<UncNumber>,
        Core.Interface.INumber<UncNumber>,
        Core.Interface.IConsole,
        Core.Interface.IStorage<UncNumber>,
        Core.Interface.IComparable,
        Core.Interface.IElementArithmetic<UncNumber>,
        Core.Interface.IArithmetic<UncNumber>,
        Core.Interface.IRealMath<UncNumber>,
        Core.Interface.IMath<UncNumber>,
        Interface.ISystem,
        System.Xml.Serialization.IXmlSerializable
    {
        #region XML records

        private double _value;
        /// <summary>
        /// Null in a default-constructed struct; the Dependencies getter treats null as empty, so
        /// code that reads through the property never sees null.
        /// </summary>
        private Misc.DependsOn[] _dependencies;
        [System.Xml.Serialization.XmlElement("Value", Order = 0)]
        public double Value
        {
            get { return _value; }
            set { _value = value; }
        }
        [System.Xml.Serialization.XmlArray("Dependecies", Order = 1)]
        public Misc.DependsOn[] Dependencies
        {
            get
            {
                // Returns a fresh empty array rather than storing it, so a default UncNumber stays
                // with a null field.
                if (_dependencies == null) return new Misc.DependsOn[0];
                else return _dependencies;
            }
            set
            {
                _dependencies = value;
                // Array.Sort reorders the array that was passed in, so a caller keeping a
                // reference to it sees the new order. The internal constructor, the implicit
                // conversions and the Init methods write the field directly and do not sort.
                Array.Sort(this._dependencies, (Misc.DependsOn d1, Misc.DependsOn d2) => { return d1.InternalId.CompareTo(d2.InternalId); });
            }
        }
        public System.Xml.Schema.XmlSchema GetSchema() { return (null); }
        public void ReadXml(System.Xml.XmlReader reader)
        {
            System.Collections.Generic.List<Misc.DependsOn> l = new System.Collections.Generic.List<Misc.DependsOn>();
            // Consumes the wrapper element under whatever name the serializer gave it; the
            // matching ReadEndElement at the end of the method closes it.
            reader.ReadStartElement(reader.Name);
            reader.ReadStartElement("Value");
            this.Value = reader.ReadContentAsDouble(); reader.ReadEndElement();
            // Two layouts are accepted: Dependencies holding DependsOn entries with a nested
            // Input, or an Uncertainty element whose Input entries carry Id, IDof and Jacobi side
            // by side. WriteXml only produces the first.
            if (reader.IsStartElement("Dependencies"))
            {
                bool isEmpty = reader.IsEmptyElement;
                reader.ReadStartElement("Dependencies");
                // ReadStartElement on an empty element consumes it whole, so reading an end
                // element here would fail; the check skips both the loop and the closing
                // ReadEndElement.
                if (!(isEmpty))
                {
                    while (reader.IsStartElement("DependsOn"))
                    {
                        reader.ReadStartElement("DependsOn");
                        reader.ReadStartElement("Input");

                        reader.ReadStartElement("Id");
                        Core.Unc.InputId id = new Core.Unc.InputId(reader.ReadContentAsString()); reader.ReadEndElement();

                        // Description is optional in this layout; a missing or empty element
                        // leaves the empty string.
                        string desc = "";
                        if (reader.IsStartElement("Description"))
                        {
                            bool isEmpty1 = reader.IsEmptyElement;
                            reader.ReadStartElement("Description");
                            if (!(isEmpty1))
                            {
                                // Turns the two-character backslash-t sequence back into a tab,
                                // undoing the escaping done in WriteXml.
                                desc = reader.ReadContentAsString().Replace("\\t", "\t"); reader.ReadEndElement();
                            }
                        }

                        reader.ReadStartElement("IDof");
                        double idof = reader.ReadContentAsDouble(); reader.ReadEndElement();

                        // Closes Input; the ReadEndElement after Jacobi closes DependsOn.
                        reader.ReadEndElement();

                        reader.ReadStartElement("Jacobi");
                        double jacobi = reader.ReadContentAsDouble(); reader.ReadEndElement();

                        reader.ReadEndElement();
                        l.Add(new Misc.DependsOn { Input = new Misc.Input { Id = id, Description = desc, IDof = idof }, Jacobi = jacobi });
                    }
                    reader.ReadEndElement();
                }
            }
            else if (reader.IsStartElement("Uncertainty"))
            {
                reader.ReadStartElement("Uncertainty");
                if (reader.IsStartElement("Dependencies"))
                {
                    bool isEmpty = reader.IsEmptyElement;
                    reader.ReadStartElement("Dependencies");
                    if (!(isEmpty))
                    {
                        while (reader.IsStartElement("Input"))
                        {
                            reader.ReadStartElement("Input");

                            reader.ReadStartElement("Id");
                            Core.Unc.InputId id = new Core.Unc.InputId(reader.ReadContentAsString());
                            reader.ReadEndElement();

                            reader.ReadStartElement("IDof");
                            double idof = reader.ReadContentAsDouble();
                            reader.ReadEndElement();

                            reader.ReadStartElement("Jacobi");
                            double jacobi = reader.ReadContentAsDouble();
                            reader.ReadEndElement();

                            // This layout has no Description, so the input's description is left
                            // unset.
                            l.Add(new Misc.DependsOn { Input = new Misc.Input { Id = id, IDof = idof }, Jacobi = jacobi });
                            reader.ReadEndElement();
                        }
                        reader.ReadEndElement();
                    }
                }
                reader.ReadEndElement();
            }
            reader.ReadEndElement();

            // Going through the setter sorts the parsed entries by InternalId.
            this.Dependencies = l.ToArray();
        }
        public void WriteXml(System.Xml.XmlWriter writer)
        {
            // The outer element is written by the XML serializer around this content, which is why
            // ReadXml begins by consuming a wrapper element.
            writer.WriteStartElement("Value"); writer.WriteValue(this.Value); writer.WriteEndElement();
            writer.WriteStartElement("Dependencies");
            foreach (Misc.DependsOn d in this.Dependencies)
            {
                Misc.Input input = d.Input;
                writer.WriteStartElement("DependsOn");
                    writer.WriteStartElement("Input");

                        writer.WriteStartElement("Id"); writer.WriteValue(input.Id.ToString()); writer.WriteEndElement();

                        // A null description is written as an empty element; tabs are escaped as
                        // backslash-t so ReadXml can restore them.
                        writer.WriteStartElement("Description"); string desc = input.Description; if (desc == null) { desc = ""; } 
                        writer.WriteValue(desc.Replace("\t", "\\t")); writer.WriteEndElement();

                        writer.WriteStartElement("IDof"); writer.WriteValue(input.IDof); writer.WriteEndElement();

                    writer.WriteEndElement();

                    writer.WriteStartElement("Jacobi"); writer.WriteValue(d.Jacobi); writer.WriteEndElement();
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }
        #endregion XML records

        #region Constructors and conversion operators
		/// <summary>
		/// Creates an uncertain number with value 0 and standard uncertainty 1 for the given input id.
		/// </summary>
		public UncNumber(Core.Unc.InputId id)
		{
            // Struct constructors can chain by assigning to this; the value is 0, the standard
            // uncertainty 1 and the inverse degrees of freedom 0.
            this = new UncNumber(0, 1, 0, id);
		}

        public UncNumber(double value, double stdunc, double idof, Core.Unc.InputId id, string desc)
        {
            this._value = value;
            // A single entry whose Jacobi is the standard uncertainty, so StdUnc returns its
            // absolute value. IDof returns idof when stdunc is nonzero, since the stdunc to the
            // fourth power cancels.
            this._dependencies = new Misc.DependsOn[] { new Misc.DependsOn { Input = new Misc.Input { Id=id, Description=desc, IDof=idof }, Jacobi=stdunc } };
        }
        public UncNumber(double value, double stdunc, double idof, Core.Unc.InputId id)
        {
            this = new UncNumber(value, stdunc, idof, id, "");
        }
        public UncNumber(double value, double stdunc, double idof)
		{
            // The id comes from InputId.NewInputId, so the caller supplies no identity.
            this = new UncNumber(value, stdunc, idof, Core.Unc.InputId.NewInputId());
		}
        public UncNumber(double value, double stdunc)
        {
            // Inverse degrees of freedom 0 is passed on as the default.
            this = new UncNumber(value, stdunc, 0.0);
        }
		public UncNumber(double value)
		{
			this._value = value;
			// No dependencies: the number is a constant, so IsConst is true and StdUnc is 0.
			this._dependencies = (new Misc.DependsOn[] { });
		}
		internal UncNumber(double value, Misc.DependsOn[] depends_on)
		{
			this._value = value;
			// Stores the array as given, without the sort the Dependencies setter applies.
			this._dependencies = depends_on;
		}

		/// <summary>
		/// Creates a 1 variable uncertain number,
		/// with a specific value and a chain rule applied to
		/// part of the dependecy of an uncertainty number
		/// </summary>
		private UncNumber(double value, UncNumber sys_input_1, double sys_diff_1)
		{
			this._value = value;
			// Goes through the Dependencies getter, so an operand with a null field contributes an
			// empty list.
			this._dependencies = Misc.DependsOn.ChainRule(value, sys_input_1.Dependencies, sys_diff_1);
		}

		/// <summary>
		/// Creates a 2 variable uncertain number,
		/// with a specific value and a chain rule applied to
		/// part of the dependecy of an uncertainty number
		/// </summary>
        private UncNumber(double value, UncNumber sys_input_1, double sys_diff_1, UncNumber sys_input_2, double sys_diff_2)
		{
			this._value = value;
			this._dependencies = Misc.DependsOn.ChainRule(value, sys_input_1.Dependencies, sys_diff_1, sys_input_2.Dependencies, sys_diff_2);
		}

		/// <summary>
		/// Creates a n variable uncertain number,
		/// with a specific value and a chain rule applied to
		/// the independent dependecies of many uncertainty numbers
		/// </summary>
        private UncNumber(double value, UncNumber[] sys_inputs, double[] sys_diffs)
        {
            // A struct constructor must assign every field before it may call an instance method
            // such as Init, hence these placeholder values.
            this._value = 0;
            this._dependencies = null;
            Init(value, sys_inputs, sys_diffs);
        }

        /// <summary>
        /// Converts double to unnamed constant UncNumber
        /// </summary>
        public static implicit operator UncNumber(double a)
        {
            // The result has no dependencies, so literals mixed into expressions, like 2.0 in
            // Sinh, add no uncertainty.
            return (new UncNumber {_value = a, _dependencies = new Misc.DependsOn[] { }});
        }

        /// <summary>
        /// Converts Number to unnamed constant UncNumber
        /// </summary>
        public static implicit operator UncNumber(Core.Number a)
        {
            return (new UncNumber { _value = a.Value, _dependencies = new Misc.DependsOn[] { } });
        }
		#endregion Constructors and conversion operators

        #region Basic operators
		public static UncNumber operator +(UncNumber a)
		{
			return (a);
		}
		public static UncNumber operator -(UncNumber a)
		{
			double v =- a._value;
			double d =-1;
			// The derivative of -a with respect to a is -1, passed to the one-operand chain rule.
			return (new UncNumber(v, a, d));
		}
		public static UncNumber operator +(UncNumber a, UncNumber b)
		{
			double v = a._value + b._value;
			double d1 = 1;
			double d2 = 1;
			// Both partial derivatives are 1. Example: a = 2 and b = 3 give value 5 with
			// derivatives 1 and 1.
			return (new UncNumber(v, a, d1, b, d2));
		}
		public static UncNumber operator -(UncNumber a, UncNumber b)
		{
			double v = a._value - b._value;
			double d1 = 1;
			double d2 = -1;
			// The derivative with respect to b is -1.
			return (new UncNumber(v, a, d1, b, d2));
		}
		public static UncNumber operator *(UncNumber a, UncNumber b)
		{
			double v = a._value * b._value;
			double d1 = b._value;
			double d2 = a._value;
			// Each operand's derivative is the other operand's value. Example: a = 2, b = 3 gives
			// value 6, d1 = 3, d2 = 2.
			return (new UncNumber(v, a, d1, b, d2));
		}
		public static UncNumber operator /(UncNumber a, UncNumber b)
		{
			double v = a._value / b._value;
			double d1 = 1.0 / b._value;
			// d2 equals -a/b². Example: a = 6, b = 3 gives v = 2, d1 = 1/3, d2 = -2/3. With b = 0
			// the double arithmetic gives infinities or NaN rather than an exception.
			double d2 = -v * d1;
			return (new UncNumber(v, a, d1, b, d2));
		}
		#endregion Basic operators

        #region Access to statistics
        #region Initialize Components
        /// <summary>
        /// Initializes an uncertain number with value 0 and standard uncertainty 1 for the given input id.
        /// </summary>
        public void Init(Core.Unc.InputId id)
        {
            // The Init methods repeat the constructors but overwrite this instance; on a struct,
            // calling them on a copy leaves the original unchanged.
            Init(0, 1, 0, id);
        }

        public void Init(double value, double stdunc, double idof, Core.Unc.InputId id, string desc)
        {
            _value = value;
            // Writes the field directly, so this single-entry list is not sorted through the
            // setter.
            _dependencies = new Misc.DependsOn[] { new Misc.DependsOn { Input = new Misc.Input { Id = id, Description = desc, IDof = idof }, Jacobi = stdunc } };
        }
        public void Init(double value, double stdunc, double idof, Core.Unc.InputId id)
        {
            Init(value, stdunc, idof, id, "");
        }
        public void Init(double value, double stdunc, double idof)
        {
            // A new id is drawn from InputId.NewInputId on each call.
            Init(value, stdunc, idof, Core.Unc.InputId.NewInputId());
        }
        public void Init(double value, double stdunc)
        {
            Init(value, stdunc, 0.0);
        }
        public void Init(double value)
        {
            _value = value;
            // Clears every dependency and turns the number into a constant.
            _dependencies = new Misc.DependsOn[] { };
        }
        #endregion Initialize Components

        /// <summary>
        /// Expectation value
        /// </summary>
        public double ExpValue
        {
            // First-order propagation takes the function value as the expectation, so ExpValue and
            // FcnValue both return the stored value.
            get { return _value; }
        }
        public double FcnValue
        {
            get { return _value; }
        }

        /// <summary>
        /// true if the uncertain number is just a constant with a value but no standard uncertainty
        /// </summary>
        public bool IsConst
        {
            // Through the getter, a null field also counts as constant.
            get { return this.Dependencies.Length == 0; }
        }

        /// <summary>
        /// Stanadard uncertainty
        /// </summary>
        public double StdUnc
        {
            get
            {
                double sum = 0.0;
                foreach (Misc.DependsOn d in this.Dependencies)
                {
                    // Root sum of squares of the sensitivities. Example: Jacobi values 3 and 4
                    // give sqrt(9 + 16) = 5.
                    sum = sum + d.Jacobi * d.Jacobi;
                }
                return (Math.Sqrt(sum));
            }
        }
        /// <summary>
        /// Inverse degrees of freedom estimated with the Welch-Satterthwaite formula
        /// </summary>
        public double IDof
        {
            get
            {
                int n = this.Dependencies.Length;
                if (n > 0)
                {
                    double sum1 = 0;
                    double sum2 = 0;
                    foreach (Misc.DependsOn d in this.Dependencies)
                    {
                        double j = d.Jacobi;
                        double temp = j * j;
                        sum1 = sum1 + temp;
                        // sum1 accumulates j² and sum2 accumulates j⁴ times each input's inverse
                        // degrees of freedom.
                        sum2 = sum2 + temp * temp * d.Input.IDof;
                    }
                    // Example: two entries with Jacobi 1, IDof 0.5 and 0 give sum1 = 2, sum2 =
                    // 0.5, result 0.5 / 4 = 0.125. If every Jacobi is 0 this is 0/0 and yields
                    // NaN.
                    return sum2 / (sum1 * sum1);
                }
                // A constant reports 0, that is, infinite degrees of freedom.
                return (0);
            }
        }
        /// <summary>
        /// The nth moment
        /// </summary>
        public double GetMoment(int n)
        {
            // The lookup is computed for n before its normal_dist entry is indexed.
            Misc.UncLookUp.Compute(n);
            // Scales the table entry by StdUnc to the power n.
            return (Math.Pow(StdUnc, n) * Misc.UncLookUp.normal_dist[n]);
        }
        /// <summary>
        /// Confidence or coverage interval of the marginalized
        /// (assumed normal) distribution of this uncertain variable.
        /// </summary>
        /// <param name="p">Probability, 0 &lt; p &lt; 1</param>
        /// <returns>Lower and upper limit of the coverage interval</returns>
        public double[] GetCoverageInterval(double p)
        {
            if (p <= 0 || p >= 1)
            {
                // Both end points are excluded, so p = 0 or p = 1 also throws.
                throw new Exception("Probability must lie between 0 and 1");
            }
            else
            {
                if (this.IsConst)
                {
                    // A constant has no spread, so both limits equal the value.
                    return new double[] { this.Value, this.Value };
                }
                else
                {
                    double k = Core.Unc.GenericUnc<UncList, UncNumber>.CoverageFactor(this.IDof, 1, p);
                    // Symmetric about the value. Example: value 10 and StdUnc 0.5 with a factor k
                    // of 2 give [9, 11].
                    return new double[] { this.Value - k * this.StdUnc, this.Value + k * this.StdUnc };
                }
            }
        }

        public void InitDbl(double value)
        {
            // Sets a constant with no dependencies.
            Init(value);
        }

        public double DblSqrFcnValue()
        {
            // Squares only the value; the dependencies play no part.
            return _value * _value;
        }
        #endregion Access to statistics

        #region Access to dependencies
        /// <summary>
        /// Gets Memorysize of Dependencies
        /// </summary>
        public int memsize
        {
            get
            {
                int memsize = 0;
                // Double value = 8 bytes:
                memsize = memsize + 8;
                // DependsOn List:
                memsize = memsize + 12 * this.Dependencies.Length; // DependsOn struct = 4 + 8bytes if int and double is used - id is 4 bytes if independent doubles have an index
                // An estimate of 8 bytes plus 12 per dependency rather than a measured size.
                // Example: 3 dependencies give 8 + 36 = 44.
                return (memsize);
            }
        }
        #endregion Access to dependencies

		#region Conversion operators and console -
        public override string ToString()
        {
            return (String.Format("value: {0} stdunc: {1}", Value, StdUnc));
        }

        public void Debug()
        {
            Core.Misc.Console.Debug(this);
		}
		#endregion Conversion operators and console

        #region Serialization
        /// <summary>
        /// Writes binary data to a BinaryWriter
        /// </summary>
        public void BinaryWriteDataTo(System.IO.BinaryWriter writer)
        {
            // an integer that determines the version of the writing algorithm: 
            int VersionOfWriter = 1;
            // Record layout: writer version, value, data format number, dependency count, then per
            // dependency the id length, id bytes, length-prefixed description, IDof and Jacobi.
            writer.Write(VersionOfWriter);

            // A double value:
            writer.Write(Value);

            // Version of the input data format, 4 bytes
            int VersionOfInputData = 4;
            writer.Write(VersionOfInputData);

            // An Int that is the dependency length:

            Misc.DependsOn[] dep = Dependencies;
            int N = dep.Length;
            writer.Write(N);

            // The dependencies:
            for (int i = 0; i < N; i++)
            {
                writer.Write(dep[i].Input.Id.Length);
                // The id length written just before lets the reader of format 4 know how many id
                // bytes follow.
                writer.Write(dep[i].Input.Id.ToByteArray());
                string desc;
                desc = dep[i].Input.Description;
                if (desc == null) { desc = ""; }
                // BinaryWriter.Write(string) prefixes the length, which BinaryReader.ReadString in
                // BinarySetDataFrom consumes.
                writer.Write(desc);
                writer.Write(dep[i].Input.IDof);
                writer.Write(dep[i].Jacobi);
            }
        }

        /// <summary>
        /// Sets the object data from the binary data stream of a BinaryReader.
        /// It is assumed that the object has been instantiated.
        /// </summary>
        public void BinarySetDataFrom(System.IO.BinaryReader reader)
        {
            // The writer version is read to advance the stream but is not used further.
            int VersionOfReader = reader.ReadInt32();
            _value = reader.ReadDouble();
            int VersionOfDataFormat = reader.ReadInt32();
            // DEfault number of lookup bytes
            int lookupsize = 16;
            // Look-up bytes encoded in older versions: version 2 = 24 bytes, version 3 = 28 bytes
            if (VersionOfDataFormat == 2) { lookupsize = 24; } else if (VersionOfDataFormat==3) { lookupsize = 28; }

            int N = reader.ReadInt32();
            if (N < 0)
            {
                throw new System.IO.InvalidDataException("Negative dependency count in binary data");
            }
            // Preallocation is capped at 1024 so a large count in the stream does not reserve
            // memory up front; the list grows only as entries are actually read.
            System.Collections.Generic.List<Misc.DependsOn> dep = new System.Collections.Generic.List<Misc.DependsOn>(Math.Min(N, 1024));
            for (int i = 0; i < N; i++)
            {
                Core.Unc.InputId id;
                string desc = "";
                // Formats below 4 store the id as a fixed number of bytes with no length prefix
                // and no description.
                if (VersionOfDataFormat < 4)
                {
                    id = new Core.Unc.InputId(reader.ReadBytes(lookupsize),lookupsize);
                }
                else
                {
                    // The id length is read from the stream first, then that many bytes through
                    // ReadBoundedBytes, then the description.
                    id = new Core.Unc.InputId(ReadBoundedBytes(reader, reader.ReadInt32()));
                    desc = reader.ReadString();
                }
                double iddof = reader.ReadDouble();
                double jacobi = reader.ReadDouble();
                dep.Add(new Misc.DependsOn { Input = new Misc.Input { Id = id, Description = desc, IDof = iddof }, Jacobi = jacobi});
            }
            // The setter sorts the collected entries by InternalId.
            Dependencies = dep.ToArray();
        }

        /// <summary>
        /// Collects up to count bytes in chunks of at most 4096, so a large length is only backed
        /// by memory as data actually arrives.
        /// </summary>
        private static byte[] ReadBoundedBytes(System.IO.BinaryReader reader, int count)
        {
            if (count < 0)
            {
                throw new System.IO.InvalidDataException("Negative id length in binary data");
            }
            System.IO.MemoryStream buffer = new System.IO.MemoryStream();
            int remaining = count;
            while (remaining > 0)
            {
                byte[] chunk = reader.ReadBytes(Math.Min(remaining, 4096));
                buffer.Write(chunk, 0, chunk.Length);
                // ReadBytes returns an empty array at the end of the stream; the loop stops there
                // and the result can be shorter than count.
                if (chunk.Length == 0) break;
                remaining -= chunk.Length;
            }
            return buffer.ToArray();
        }

        public void XmlSerialize(string filepath)
        {
            Core.Misc.Storage.XmlSerialize(this, filepath);
        }

        /// <summary>
        /// Returns the deserialized number and leaves this instance unchanged; the same holds for
        /// XmlDeserializeFromString.
        /// </summary>
        public UncNumber XmlDeserialize(string filepath)
        {
            return (Core.Misc.Storage.XmlDeserialize<UncNumber>(filepath));
        }

        public string XmlSerializeToString()
        {
            return (Core.Misc.Storage.XmlSerializeToString(this));
        }

        public UncNumber XmlDeserializeFromString(string xml_string)
        {
            return (Core.Misc.Storage.XmlDeserializeFromString<UncNumber>(xml_string));
        }
        #endregion Serialization

        #region numeric operators
        /// <summary>
        /// A zero value that carries uncertainty is not zero; only a constant 0 is.
        /// </summary>
        public bool IsZero() { return (this._value == 0 && this.IsConst); }
		/// <summary>
		/// The exact negation of IsZero.
		/// </summary>
		public bool IsNotZero() { return (this._value != 0 || !this.IsConst); }
		public UncNumber Zero
        {
            // Converted implicitly to a constant, so Zero and One have no dependencies.
            get { return (0.0); }
        }
		public UncNumber One
        {
            get { return (1.0); }
        }

		public UncNumber Add(UncNumber b) { return (this + b); }
		public UncNumber Subtract(UncNumber b) { return (this - b); }
		public UncNumber Negative() { return (- this); }
		public UncNumber Multiply(UncNumber b) { return (this * b); }
		public UncNumber Divide(UncNumber b) { return (this / b); }
		public UncNumber Exp()
		{
			double v = Math.Exp(_value);
            // The derivative of exp equals its value.
            double d =  Math.Exp(_value);
			return (new UncNumber(v, this, d));
		}
		public UncNumber Log()
		{
			double v = Math.Log(_value);
            // At value 0 the derivative is infinite and Math.Log returns negative infinity;
            // negative values give NaN.
            double d = 1.0 / _value;
			return (new UncNumber(v, this, d));
		}
		/// <summary>
		/// Computed as a quotient, so uncertainty in the base is propagated as well.
		/// </summary>
		public UncNumber Log(UncNumber newBase) { return (Log()/newBase.Log()); }
		public UncNumber Log10()
		{
            // The 10 becomes a constant through the implicit conversion, so only this number's
            // uncertainty is propagated.
            return (Log(10));
		}
		public UncNumber Pow(UncNumber b)
		{ return ((b * Log()).Exp()); }
		public UncNumber Pow(int b)
		{
			if (b == 0)
			{ return (new UncNumber(1.0)); }
			double v = Math.Pow(_value, b);
			// Example: value 2 and b = 3 give v = 8 and d = 3·2² = 12.
			double d = b * Math.Pow(_value, b - 1);
			return (new UncNumber(v, this, d));			
		}
		public UncNumber Sqrt()
		{
			double v = Math.Sqrt(_value);
            // Infinite at value 0 and NaN for negative values.
            double d = 1.0 / (2.0 * Math.Sqrt(_value));
			return (new UncNumber(v, this, d));
		}
		public UncNumber Sin()
		{
			double v = Math.Sin(_value);
            double d = Math.Cos(_value);
			return (new UncNumber(v, this, d));
		}
		public UncNumber Cos()
        {
            double v = Math.Cos(_value);
            double d = -Math.Sin(_value);
			return (new UncNumber(v, this, d));
		}
		public UncNumber Tan()
		{ return (Sin()/Cos()); }
		public UncNumber Asin()
		{
			double v = Math.Asin(_value);
            // The derivative grows without bound as the value nears ±1 and is infinite there; Acos
            // below is the same with opposite sign.
            double d = 1.0 / Math.Sqrt(1.0 - _value * _value);
			return (new UncNumber(v, this, d));
		}
		public UncNumber Acos()
		{
			double v = Math.Acos(_value);
            double d = -1.0 / Math.Sqrt(1.0 - _value * _value);
			return (new UncNumber(v, this, d));
		}
		public UncNumber Atan()
		{
			double v = Math.Atan(_value);
            double d = 1.0 / (1.0 + _value * _value);
			return (new UncNumber(v, this, d));
		}
		/// <summary>
		/// Built from Exp, negation and division, so each step goes through the chain rule; the 2.0
		/// is a constant.
		/// </summary>
		public UncNumber Sinh() { return ((Exp() - (-(this)).Exp())/2.0); }
		public UncNumber Cosh() { return ((Exp() + (-(this)).Exp())/2.0); }
		public UncNumber Tanh() { return (Sinh()/Cosh()); }
		/// <summary>
		/// Each intermediate result carries its own chain-rule dependencies, so the final list
		/// reflects the whole composition.
		/// </summary>
		public UncNumber Asinh() { return ((this + (this * this + 1.0).Sqrt()).Log()); }
		public UncNumber Acosh() { return ((this + (this * this - 1.0).Sqrt()).Log()); }
		public UncNumber Atanh()
		{ return (((1.0 + (this))/(1.0 - (this))).Log()/2.0); }
		/// <summary>
		/// For real numbers the conjugate is the number itself.
		/// </summary>
		public UncNumber Conj() { return (this); }
		public UncNumber Abs()
		{
			// At exactly 0 the number is returned unchanged, keeping the original signs of its
			// Jacobi values.
			if (Value >= 0)
			{ return (this); }
			else
			{ return (Negative()); }
		}
		/// <summary>
		/// The result is a constant of -1, 0 or 1, so it carries no uncertainty.
		/// </summary>
		public UncNumber Sign() { return (Math.Sign(_value)); }
		public UncNumber Atan2(UncNumber b)
		{
			if (b._value < 0)
			{
				if (_value < 0)
                {
					// With b < 0 and this < 0 the result lies in the third quadrant. Example: -1
					// and -1 give atan(1) - π = -3π/4.
					return (this/b).Atan() - Math.PI;
                }
				else
                {
					// With b < 0 and this ≥ 0 the shift is +π. Example: 1 and -1 give atan(-1) + π
					// = 3π/4.
					return (this/b).Atan() + Math.PI;
                }
			}
			else if (b._value == 0)
			{
				// Sign() is a constant, so on this branch the result has no dependencies, whatever
				// the uncertainty of either operand.
				return (Sign()*Math.PI/2.0); 
			}
			else
			{
                // For b > 0 the plain arctangent of the quotient already lies in the right range.
                return ((this/b).Atan());
			}
		}
		#endregion  numeric operators

		#region ISystem Members
		public void Init(double value, UncNumber[] sys_inputs, double[] sys_diffs)
		{
			int n = sys_inputs.Length;
			Misc.DependsOn[][] sys_dependencies = new Misc.DependsOn[n][];
			for (int i = 0; i < n; i++)
			{
				// Read through the getter, so an input with a null field contributes an empty
				// array.
				sys_dependencies[i] = sys_inputs[i].Dependencies;
			}
			this._value = value;
			// sys_inputs and sys_diffs are handed over together, so the caller must pass them in
			// matching order, one derivative per input.
			this._dependencies = Misc.DependsOn.ChainRule(value, sys_dependencies, sys_diffs);
		}
		#endregion
	}
}
