/*
 * Holds one static class of parameterless string accessors that the loader calls in place of
 * literals. Most return a short lowercase text equal to the method's name. A few return a
 * composite-format pattern, four uppercase hex digits, an empty string or a long block of RTF
 * text. fm() alone builds a new value on every call. Program.Open compares the results of fq(),
 * fr() and fs() with the loader's SystemPath to choose how folders are loaded.
 */
namespace a
{
    /// <summary>
    /// The stand-in string table (see README). Each accessor returns its own name, a key that
    /// stands for a hidden string. Where a use in the code works for one form only, the key
    /// takes that form (empty, a plain format, or its own letters as hex digits), and the
    /// comment names the use that forces it. acb() is the compressed-RTF preset dictionary
    /// from the published [MS-OXRTFCP] specification.
    /// </summary>
    public static class ConversionHelpers
    {
        /// <summary>
        /// Each name-form accessor returns a literal, and .NET interns literals, so two calls to
        /// the same accessor give the same string object. The text holds no braces, so
        /// string.Format used with it as the pattern returns it unchanged.
        /// </summary>
        public static string aaq() { return "aaq"; }
        public static string abg() { return "abg"; }
        public static string abh() { return "abh"; }
        public static string abi() { return "abi"; }
        /// <summary>
        /// The two values are written back to back with no separator, so string.Format(abj(),
        /// "Size", 1) gives "Size1". A null second argument adds nothing and gives "Size". Passing
        /// only one argument would throw a FormatException, because {1} has nothing to read.
        /// </summary>
        public static string abj() { return "{0}{1}"; } // string.Format(abj(), column.Name, flag): EsedbMailboxLoader.TableRows.cs
        /// <summary>
        /// abk() returns its own three-letter name. It holds no placeholder, unlike its neighbours
        /// abj() and abl().
        /// </summary>
        public static string abk() { return "abk"; }
        /// <summary>
        /// With a single placeholder the call yields v's text in the current culture: 1.5 gives
        /// "1.5" under en-US and "1,5" under de-DE. A null v gives an empty string rather than an
        /// exception.
        /// </summary>
        public static string abl() { return "{0}"; } // string.Format(abl(), v): EsedbMailboxLoader.TablesAndTextHelpers.cs
        /// <summary>
        /// From abm() to abz() every value is a three-letter name. Used as a string.Format pattern,
        /// any of them would ignore every argument passed with it, since none holds a placeholder.
        /// </summary>
        public static string abm() { return "abm"; }
        public static string abn() { return "abn"; }
        public static string abo() { return "abo"; }
        public static string abp() { return "abp"; }
        public static string abq() { return "abq"; }
        public static string abr() { return "abr"; }
        public static string abs() { return "abs"; }
        public static string abt() { return "abt"; }
        public static string abu() { return "abu"; }
        public static string abv() { return "abv"; }
        public static string abw() { return "abw"; }
        public static string abx() { return "abx"; }
        public static string aby() { return "aby"; }
        public static string abz() { return "abz"; }
        /// <summary>
        /// X2 writes each byte as exactly two uppercase hex digits, padding with a zero: 7 gives
        /// "07", 171 gives "AB" and 255 gives "FF". So n bytes always give 2n characters, and
        /// {0x01, 0xAB} gives "01AB". Plain "X" would give "1AB" and lose the byte boundary.
        /// </summary>
        public static string aca() { return "{0:X2}"; } // AppendFormat(aca(), bytes[i]) in BytesToHex (EsedbMailboxLoader.TablesAndTextHelpers.cs), read back as hex in HexToUtf8(BytesToHex(bytes)): EsedbMailboxLoader.TableRows.cs
        // The [MS-OXRTFCP] preset dictionary (207 ASCII bytes), loaded by MailboxDecoder.cs.
        public static string acb() { return @"{\rtf1\ansi\mac\deff0\deftab720{\fonttbl;}{\f0\fnil \froman \fswiss \fmodern \fscript \fdecor MS Sans SerifSymbolArialTimes New RomanCourier{\colortbl\red0\green0\blue0" + "\r\n" + @"\par \pard\plain\f0\fs20\b\i\u\tab\tx"; }
        /// <summary>
        /// Returns the empty literal, so string.IsNullOrEmpty on the result is true. GetDateRange
        /// gives this value to both ends of the range and keeps it when no date parses.
        /// </summary>
        public static string fi() { return ""; } // result = fi(), then IsNullOrEmpty(result): EsedbMailboxLoader.TablesAndTextHelpers.cs
        /// <summary>
        /// fj(), fk() and fl(), like fp(), return their own names. fm(), which sits among them, is
        /// the only accessor whose value is not fixed.
        /// </summary>
        public static string fj() { return "fj"; }
        public static string fk() { return "fk"; }
        public static string fl() { return "fl"; }
        /// <summary>
        /// Guid.NewGuid().ToString("N") gives 32 lowercase hex digits with no hyphens or braces. It
        /// gives a different value on each call, so the results of two calls in practice never
        /// compare equal and one cannot be cached to match a later one.
        /// </summary>
        public static string fm() { return System.Guid.NewGuid().ToString("N"); } // Stands for the hidden licence key, which stays hidden: no key passes OpenDatabase's check here.
        /// <summary>
        /// Program.Open does not compare SystemPath with this value, so a SystemPath of "fp" takes
        /// the modern-folder branch.
        /// </summary>
        public static string fp() { return "fp"; }
        /// <summary>
        /// Program.Open tests SystemPath against this value and fr() with ==, which is ordinal and
        /// case-sensitive. "FQ" or "fq " would therefore not match and would fall through to
        /// LoadModernFolders.
        /// </summary>
        public static string fq() { return "fq"; }
        /// <summary>
        /// Shares the BuildMailboxTree branch with fq(), so editing either value changes which
        /// SystemPath reaches that branch.
        /// </summary>
        public static string fr() { return "fr"; }
        /// <summary>
        /// Program.Open checks this value only after fq() and fr() miss. If it were made equal to
        /// either of them, LoadLegacyFolders could never be reached.
        /// </summary>
        public static string fs() { return "fs"; }
        /// <summary>
        /// Like the other uncommented accessors through zw(), returns a fixed lowercase literal
        /// equal to the method's name. A SystemPath of "ft" would reach LoadModernFolders in
        /// Program.Open.
        /// </summary>
        public static string ft() { return "ft"; }
        public static string fu() { return "fu"; }
        public static string fx() { return "fx"; }
        public static string fz() { return "fz"; }
        public static string ga() { return "ga"; }
        public static string gb() { return "gb"; }
        public static string gc() { return "gc"; }
        public static string gd() { return "gd"; }
        public static string ge() { return "ge"; }
        public static string gf() { return "gf"; }
        public static string gg() { return "gg"; }
        public static string gh() { return "gh"; }
        public static string gi() { return "gi"; }
        public static string gj() { return "gj"; }
        public static string gm() { return "gm"; }
        public static string go() { return "go"; }
        public static string gq() { return "gq"; }
        public static string hc() { return "hc"; }
        public static string hk() { return "hk"; }
        public static string hz() { return "hz"; }
        public static string ih() { return "ih"; }
        public static string ii() { return "ii"; }
        public static string ij() { return "ij"; }
        public static string ik() { return "ik"; }
        public static string io() { return "io"; }
        public static string jb() { return "jb"; }
        public static string jd() { return "jd"; }
        public static string jh() { return "jh"; }
        public static string ji() { return "ji"; }
        public static string jq() { return "jq"; }
        public static string ju() { return "ju"; }
        public static string jw() { return "jw"; }
        public static string jy() { return "jy"; }
        public static string jz() { return "jz"; }
        public static string kb() { return "kb"; }
        public static string kc() { return "kc"; }
        public static string kd() { return "kd"; }
        public static string ke() { return "ke"; }
        public static string kf() { return "kf"; }
        public static string kg() { return "kg"; }
        public static string kh() { return "kh"; }
        public static string ki() { return "ki"; }
        public static string kj() { return "kj"; }
        public static string kk() { return "kk"; }
        public static string kl() { return "kl"; }
        public static string km() { return "km"; }
        public static string kn() { return "kn"; }
        public static string kp() { return "kp"; }
        public static string kq() { return "kq"; }
        public static string kr() { return "kr"; }
        public static string ks() { return "ks"; }
        public static string kt() { return "kt"; }
        public static string ku() { return "ku"; }
        public static string kv() { return "kv"; }
        public static string kw() { return "kw"; }
        public static string kx() { return "kx"; }
        public static string ky() { return "ky"; }
        public static string kz() { return "kz"; }
        public static string la() { return "la"; }
        public static string lb() { return "lb"; }
        public static string lc() { return "lc"; }
        public static string ld() { return "ld"; }
        public static string le() { return "le"; }
        public static string lf() { return "lf"; }
        public static string lg() { return "lg"; }
        public static string lh() { return "lh"; }
        public static string li() { return "li"; }
        public static string lj() { return "lj"; }
        public static string lk() { return "lk"; }
        public static string ll() { return "ll"; }
        public static string lm() { return "lm"; }
        public static string ln() { return "ln"; }
        public static string lo() { return "lo"; }
        public static string lp() { return "lp"; }
        public static string lq() { return "lq"; }
        public static string lr() { return "lr"; }
        public static string ls() { return "ls"; }
        public static string lt() { return "lt"; }
        public static string lu() { return "lu"; }
        public static string lv() { return "lv"; }
        public static string lw() { return "lw"; }
        public static string lx() { return "lx"; }
        public static string ly() { return "ly"; }
        public static string lz() { return "lz"; }
        public static string ma() { return "ma"; }
        public static string mb() { return "mb"; }
        public static string mc() { return "mc"; }
        public static string md() { return "md"; }
        public static string me() { return "me"; }
        public static string mf() { return "mf"; }
        public static string mg() { return "mg"; }
        public static string mh() { return "mh"; }
        public static string mi() { return "mi"; }
        public static string mj() { return "mj"; }
        public static string mk() { return "mk"; }
        public static string ml() { return "ml"; }
        public static string mm() { return "mm"; }
        public static string mn() { return "mn"; }
        public static string mo() { return "mo"; }
        public static string mp() { return "mp"; }
        public static string mq() { return "mq"; }
        public static string mr() { return "mr"; }
        public static string ms() { return "ms"; }
        public static string mt() { return "mt"; }
        public static string mu() { return "mu"; }
        public static string mv() { return "mv"; }
        public static string mw() { return "mw"; }
        public static string mx() { return "mx"; }
        public static string my() { return "my"; }
        public static string mz() { return "mz"; }
        public static string na() { return "na"; }
        public static string nb() { return "nb"; }
        public static string nc() { return "nc"; }
        public static string nd() { return "nd"; }
        public static string ne() { return "ne"; }
        public static string nf() { return "nf"; }
        public static string ng() { return "ng"; }
        public static string nh() { return "nh"; }
        public static string ni() { return "ni"; }
        public static string nj() { return "nj"; }
        public static string nk() { return "nk"; }
        public static string nl() { return "nl"; }
        public static string nm() { return "nm"; }
        public static string nn() { return "nn"; }
        public static string no() { return "no"; }
        public static string np() { return "np"; }
        public static string nq() { return "nq"; }
        public static string nr() { return "nr"; }
        public static string ns() { return "ns"; }
        public static string nt() { return "nt"; }
        public static string nu() { return "nu"; }
        public static string nv() { return "nv"; }
        public static string nw() { return "nw"; }
        public static string nx() { return "nx"; }
        public static string ny() { return "ny"; }
        public static string nz() { return "nz"; }
        public static string oa() { return "oa"; }
        public static string ob() { return "ob"; }
        public static string oc() { return "oc"; }
        public static string od() { return "od"; }
        public static string oe() { return "oe"; }
        public static string of() { return "of"; }
        public static string og() { return "og"; }
        public static string oh() { return "oh"; }
        public static string oi() { return "oi"; }
        public static string oj() { return "oj"; }
        public static string ok() { return "ok"; }
        public static string ol() { return "ol"; }
        public static string om() { return "om"; }
        public static string oo() { return "oo"; }
        public static string op() { return "op"; }
        public static string oq() { return "oq"; }
        public static string os() { return "os"; }
        public static string ot() { return "ot"; }
        public static string ou() { return "ou"; }
        public static string ov() { return "ov"; }
        public static string ow() { return "ow"; }
        public static string ox() { return "ox"; }
        public static string oy() { return "oy"; }
        public static string oz() { return "oz"; }
        public static string pa() { return "pa"; }
        public static string pb() { return "pb"; }
        public static string pc() { return "pc"; }
        public static string pd() { return "pd"; }
        public static string pe() { return "pe"; }
        public static string pf() { return "pf"; }
        public static string pg() { return "pg"; }
        public static string ph() { return "ph"; }
        public static string pi() { return "pi"; }
        public static string pj() { return "pj"; }
        public static string pk() { return "pk"; }
        public static string pl() { return "pl"; }
        public static string pm() { return "pm"; }
        public static string pn() { return "pn"; }
        public static string po() { return "po"; }
        public static string pp() { return "pp"; }
        public static string pq() { return "pq"; }
        public static string pr() { return "pr"; }
        public static string ps() { return "ps"; }
        public static string pt() { return "pt"; }
        public static string pu() { return "pu"; }
        public static string pv() { return "pv"; }
        public static string pw() { return "pw"; }
        public static string px() { return "px"; }
        public static string py() { return "py"; }
        public static string pz() { return "pz"; }
        public static string qa() { return "qa"; }
        public static string qb() { return "qb"; }
        public static string qc() { return "qc"; }
        public static string qd() { return "qd"; }
        public static string qe() { return "qe"; }
        public static string qf() { return "qf"; }
        public static string qg() { return "qg"; }
        public static string qh() { return "qh"; }
        public static string qi() { return "qi"; }
        public static string qj() { return "qj"; }
        public static string qk() { return "qk"; }
        public static string ql() { return "ql"; }
        public static string qm() { return "qm"; }
        public static string qn() { return "qn"; }
        public static string qo() { return "qo"; }
        public static string qp() { return "qp"; }
        public static string qq() { return "qq"; }
        public static string qr() { return "qr"; }
        public static string qs() { return "qs"; }
        public static string qt() { return "qt"; }
        public static string qu() { return "qu"; }
        public static string qv() { return "qv"; }
        public static string qw() { return "qw"; }
        public static string qx() { return "qx"; }
        public static string qy() { return "qy"; }
        /// <summary>
        /// Unlike the name-form accessors around it, returns four characters that are all digits or
        /// uppercase A to F. Changing it back to the two-letter name would break the form that the
        /// call named beside it needs.
        /// </summary>
        public static string qz() { return "717A"; } // FilterEvenCharsToBytes(qz()): EsedbMailboxLoader.ImportMessage.cs; also hex text in the same file
        public static string ra() { return "ra"; }
        public static string rb() { return "rb"; }
        public static string rc() { return "rc"; }
        public static string rd() { return "rd"; }
        public static string re() { return "re"; }
        public static string rf() { return "rf"; }
        public static string rg() { return "rg"; }
        public static string rh() { return "rh"; }
        public static string ri() { return "ri"; }
        public static string rj() { return "rj"; }
        public static string rk() { return "rk"; }
        public static string rl() { return "rl"; }
        public static string rm() { return "rm"; }
        public static string rn() { return "rn"; }
        public static string ro() { return "ro"; }
        public static string rp() { return "rp"; }
        public static string rq() { return "rq"; }
        public static string rr() { return "rr"; }
        /// <summary>
        /// Starts a run, ending at rz(), in which each value is one more than the last when read as
        /// a hex number. It goes 7273, 7274 and so on to 727A, where A follows 9.
        /// </summary>
        public static string rs() { return "7273"; } // FilterEvenCharsToBytes(rs()): EsedbMailboxLoader.ImportMessage.cs
        public static string rt() { return "7274"; } // FilterEvenCharsToBytes(rt()): EsedbMailboxLoader.ImportMessage.cs
        public static string ru() { return "7275"; } // FilterEvenCharsToBytes(ru()): EsedbMailboxLoader.ImportMessage.cs
        public static string rv() { return "7276"; } // FilterEvenCharsToBytes(rv()): EsedbMailboxLoader.ImportMessage.cs
        public static string rw() { return "7277"; } // FilterEvenCharsToBytes(rw()): EsedbMailboxLoader.ImportMessage.cs
        public static string rx() { return "7278"; } // FilterEvenCharsToBytes(rx()): EsedbMailboxLoader.ImportMessage.cs
        public static string ry() { return "7279"; } // FilterEvenCharsToBytes(ry()): EsedbMailboxLoader.ImportMessage.cs
        public static string rz() { return "727A"; } // FilterEvenCharsToBytes(rz()): EsedbMailboxLoader.ImportMessage.cs
        /// <summary>
        /// A second run starts at 7361 and counts up to sd() at 7364. It resumes at sf() with 7366
        /// and rolls from 736F to 7370 before sq() ends at 7371.
        /// </summary>
        public static string sa() { return "7361"; } // FilterEvenCharsToBytes(sa()): EsedbMailboxLoader.ImportMessage.cs
        public static string sb() { return "7362"; } // FilterEvenCharsToBytes(sb()): EsedbMailboxLoader.ImportMessage.cs
        public static string sc() { return "7363"; } // FilterEvenCharsToBytes(sc()): EsedbMailboxLoader.ImportMessage.cs
        public static string sd() { return "7364"; } // FilterEvenCharsToBytes(sd()): EsedbMailboxLoader.ImportMessage.cs
        /// <summary>
        /// Keeps the name form, so the hex count steps over it from sd()'s 7364 to sf()'s 7366.
        /// </summary>
        public static string se() { return "se"; }
        public static string sf() { return "7366"; } // FilterEvenCharsToBytes(sf()): EsedbMailboxLoader.ImportMessage.cs
        public static string sg() { return "7367"; } // FilterEvenCharsToBytes(sg()): EsedbMailboxLoader.ImportMessage.cs
        public static string sh() { return "7368"; } // FilterEvenCharsToBytes(sh()): EsedbMailboxLoader.ImportMessage.cs
        public static string si() { return "7369"; } // FilterEvenCharsToBytes(si()): EsedbMailboxLoader.ImportMessage.cs
        public static string sj() { return "736A"; } // FilterEvenCharsToBytes(sj()): EsedbMailboxLoader.ImportMessage.cs
        public static string sk() { return "736B"; } // FilterEvenCharsToBytes(sk()): EsedbMailboxLoader.ImportMessage.cs
        public static string sl() { return "736C"; } // FilterEvenCharsToBytes(sl()): EsedbMailboxLoader.ImportMessage.cs
        public static string sm() { return "736D"; } // FilterEvenCharsToBytes(sm()): EsedbMailboxLoader.ImportMessage.cs
        public static string sn() { return "736E"; } // FilterEvenCharsToBytes(sn()): EsedbMailboxLoader.ImportMessage.cs
        public static string so() { return "736F"; } // FilterEvenCharsToBytes(so()): EsedbMailboxLoader.ImportMessage.cs
        public static string sp() { return "7370"; } // FilterEvenCharsToBytes(sp()): EsedbMailboxLoader.ImportMessage.cs
        public static string sq() { return "7371"; } // FilterEvenCharsToBytes(sq()): EsedbMailboxLoader.ImportMessage.cs
        /// <summary>
        /// sr() and ss() keep the name form, and the hex run picks up again at st() with 7374.
        /// </summary>
        public static string sr() { return "sr"; }
        public static string ss() { return "ss"; }
        public static string st() { return "7374"; } // FilterEvenCharsToBytes(st()): EsedbMailboxLoader.ImportMessage.cs
        /// <summary>
        /// Another name-form value. sv() and sw() continue the run at 7376 and 7377, and after the
        /// name-form sx() and sy() it ends at sz() with 737A.
        /// </summary>
        public static string su() { return "su"; }
        public static string sv() { return "7376"; } // FilterEvenCharsToBytes(sv()): EsedbMailboxLoader.ImportMessage.cs
        public static string sw() { return "7377"; } // FilterEvenCharsToBytes(sw()): EsedbMailboxLoader.ImportMessage.cs
        public static string sx() { return "sx"; }
        public static string sy() { return "sy"; }
        public static string sz() { return "737A"; } // FilterEvenCharsToBytes(sz()): EsedbMailboxLoader.ImportMessage.cs
        /// <summary>
        /// The last hex run goes from ta() to td(), 7461 through 7464. From te() on the accessors
        /// return the name form again, except tt().
        /// </summary>
        public static string ta() { return "7461"; } // FilterEvenCharsToBytes(ta()): EsedbMailboxLoader.ImportMessage.cs
        public static string tb() { return "7462"; } // FilterEvenCharsToBytes(tb()): EsedbMailboxLoader.ImportMessage.cs
        public static string tc() { return "7463"; } // FilterEvenCharsToBytes(tc()): EsedbMailboxLoader.ImportMessage.cs
        public static string td() { return "7464"; } // FilterEvenCharsToBytes(td()): EsedbMailboxLoader.ImportMessage.cs
        public static string te() { return "te"; }
        public static string tf() { return "tf"; }
        public static string tg() { return "tg"; }
        public static string th() { return "th"; }
        public static string ti() { return "ti"; }
        public static string tj() { return "tj"; }
        public static string tk() { return "tk"; }
        public static string tl() { return "tl"; }
        public static string tm() { return "tm"; }
        public static string tn() { return "tn"; }
        public static string to() { return "to"; }
        public static string tp() { return "tp"; }
        public static string tq() { return "tq"; }
        public static string tr() { return "tr"; }
        public static string ts() { return "ts"; }
        /// <summary>
        /// Returns the same "{0}" text as abl(), so the two compare equal with == although they are
        /// separate accessors. string.Format(tt(), value) gives value's text in the current
        /// culture, or an empty string for null.
        /// </summary>
        public static string tt() { return "{0}"; } // string.Format(tt(), value): EsedbMailboxLoader.TableRows.cs
        public static string tu() { return "tu"; }
        public static string tv() { return "tv"; }
        public static string tw() { return "tw"; }
        public static string tx() { return "tx"; }
        public static string ty() { return "ty"; }
        public static string tz() { return "tz"; }
        public static string ua() { return "ua"; }
        public static string ub() { return "ub"; }
        public static string uc() { return "uc"; }
        public static string ud() { return "ud"; }
        public static string ue() { return "ue"; }
        public static string uf() { return "uf"; }
        public static string ug() { return "ug"; }
        public static string uh() { return "uh"; }
        public static string ui() { return "ui"; }
        public static string uj() { return "uj"; }
        public static string uk() { return "uk"; }
        public static string ul() { return "ul"; }
        public static string um() { return "um"; }
        public static string un() { return "un"; }
        public static string uo() { return "uo"; }
        public static string up() { return "up"; }
        public static string uq() { return "uq"; }
        public static string ur() { return "ur"; }
        public static string us() { return "us"; }
        public static string ut() { return "ut"; }
        public static string uu() { return "uu"; }
        public static string uv() { return "uv"; }
        public static string uw() { return "uw"; }
        public static string ux() { return "ux"; }
        public static string uy() { return "uy"; }
        public static string uz() { return "uz"; }
        public static string va() { return "va"; }
        public static string vb() { return "vb"; }
        public static string vc() { return "vc"; }
        public static string vd() { return "vd"; }
        public static string ve() { return "ve"; }
        public static string vf() { return "vf"; }
        public static string vg() { return "vg"; }
        public static string vh() { return "vh"; }
        public static string vi() { return "vi"; }
        public static string vj() { return "vj"; }
        public static string vk() { return "vk"; }
        public static string vl() { return "vl"; }
        public static string vm() { return "vm"; }
        public static string vn() { return "vn"; }
        public static string vo() { return "vo"; }
        public static string vp() { return "vp"; }
        public static string vq() { return "vq"; }
        public static string vr() { return "vr"; }
        public static string vs() { return "vs"; }
        public static string vt() { return "vt"; }
        public static string vu() { return "vu"; }
        public static string vv() { return "vv"; }
        public static string vw() { return "vw"; }
        public static string vx() { return "vx"; }
        public static string vy() { return "vy"; }
        public static string vz() { return "vz"; }
        public static string wa() { return "wa"; }
        public static string wb() { return "wb"; }
        public static string wc() { return "wc"; }
        public static string wd() { return "wd"; }
        public static string we() { return "we"; }
        public static string wf() { return "wf"; }
        public static string wg() { return "wg"; }
        public static string wh() { return "wh"; }
        public static string wi() { return "wi"; }
        public static string wj() { return "wj"; }
        public static string wk() { return "wk"; }
        public static string wl() { return "wl"; }
        public static string wm() { return "wm"; }
        public static string wn() { return "wn"; }
        public static string wo() { return "wo"; }
        public static string wp() { return "wp"; }
        public static string wq() { return "wq"; }
        public static string wr() { return "wr"; }
        public static string ws() { return "ws"; }
        public static string wt() { return "wt"; }
        public static string wu() { return "wu"; }
        public static string wv() { return "wv"; }
        public static string ww() { return "ww"; }
        public static string wx() { return "wx"; }
        public static string wy() { return "wy"; }
        public static string wz() { return "wz"; }
        public static string xa() { return "xa"; }
        public static string xb() { return "xb"; }
        public static string xc() { return "xc"; }
        public static string xd() { return "xd"; }
        public static string xe() { return "xe"; }
        public static string xf() { return "xf"; }
        public static string xg() { return "xg"; }
        public static string xh() { return "xh"; }
        public static string xi() { return "xi"; }
        public static string xj() { return "xj"; }
        public static string xk() { return "xk"; }
        public static string xl() { return "xl"; }
        public static string xm() { return "xm"; }
        public static string xn() { return "xn"; }
        public static string xo() { return "xo"; }
        public static string xp() { return "xp"; }
        public static string xq() { return "xq"; }
        public static string xr() { return "xr"; }
        public static string xs() { return "xs"; }
        public static string xt() { return "xt"; }
        public static string xu() { return "xu"; }
        public static string xv() { return "xv"; }
        public static string xw() { return "xw"; }
        public static string xx() { return "xx"; }
        public static string xy() { return "xy"; }
        public static string xz() { return "xz"; }
        public static string ya() { return "ya"; }
        public static string yb() { return "yb"; }
        public static string yc() { return "yc"; }
        public static string yd() { return "yd"; }
        public static string ye() { return "ye"; }
        public static string yf() { return "yf"; }
        public static string yg() { return "yg"; }
        public static string yh() { return "yh"; }
        public static string yi() { return "yi"; }
        public static string yj() { return "yj"; }
        public static string yk() { return "yk"; }
        public static string yl() { return "yl"; }
        public static string ym() { return "ym"; }
        public static string yn() { return "yn"; }
        public static string yo() { return "yo"; }
        public static string yp() { return "yp"; }
        public static string yq() { return "yq"; }
        public static string yr() { return "yr"; }
        public static string ys() { return "ys"; }
        public static string yt() { return "yt"; }
        public static string yu() { return "yu"; }
        public static string yv() { return "yv"; }
        public static string yw() { return "yw"; }
        public static string yx() { return "yx"; }
        public static string yy() { return "yy"; }
        public static string yz() { return "yz"; }
        public static string za() { return "za"; }
        public static string zb() { return "zb"; }
        public static string zc() { return "zc"; }
        public static string zd() { return "zd"; }
        public static string ze() { return "ze"; }
        public static string zf() { return "zf"; }
        public static string zg() { return "zg"; }
        public static string zh() { return "zh"; }
        public static string zi() { return "zi"; }
        /// <summary>
        /// Last accessor in the class. Like every name-form one, it returns a fixed lowercase
        /// literal, so its result compares equal to "zw" and to nothing else here.
        /// </summary>
        public static string zw() { return "zw"; }
    }
}
