# Writes CSP_CTL.h from src/CSP_CTL.cs for the stand-in: each enum value, and each struct field for field
# (string: TCHAR[SizeConst], bool: BOOL, enum: int32_t, IntPtr: void *).
BEGIN { print "typedef uint16_t TCHAR;\ntypedef int32_t BOOL;" }
/^ +[A-Za-z_0-9]+ = (0x)?[0-9A-F]+,?$/ { sub(/,$/, ""); print "enum {" $0 " };" }
/public struct/ { fields = "" }
/SizeConst/ { size = $0; gsub(/[^0-9]/, "", size) }
/^ +public [A-Za-z_]+ [A-Za-z_0-9]+;$/ {
    type = $2; field = $3
    if (type == "string") { type = "TCHAR"; sub(/;/, "[" size "];", field) }
    else if (type == "bool") type = "BOOL"
    else if (type == "IntPtr") type = "void *"
    else if (type == "ushort") type = "uint16_t"
    else if (type == "uint") type = "uint32_t"
    else if (type ~ /^E_/) type = "int32_t"
    fields = fields "\t" type " " field "\n"
}
/^    }$/ && fields { printf "typedef struct {\n%s} %s;\n", fields, name; fields = "" }
/public struct/ { name = $3 }
