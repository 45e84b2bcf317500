#!/usr/bin/env bash
# Registers the ProgIDs of the vendor control stand-ins (stubs/VendorControls) in
# HKEY_CLASSES_ROOT, as the controls' installers would, so that DetectionTool's ProgID checks
# (CLSIDFromProgID, version from InprocServer32) find them:
#   HKCR\<ProgID>\CLSID = {clsid}   and   HKCR\CLSID\{clsid}\InprocServer32 = VendorControls.dll
# Mono keeps HKCR as folders of values.xml files under its machine registry store
# ($MONO_REGISTRY_PATH, else /etc/mono/registry), key names in lower case.
# Usage: bash stubs/register-progids.sh <folder holding VendorControls.dll, e.g. the tool's bin folder>
set -euo pipefail
dll="$(cd "${1:?folder holding VendorControls.dll}" && pwd)/VendorControls.dll"
[ -f "$dll" ] || { echo "no $dll" >&2; exit 1; }
store="${MONO_REGISTRY_PATH:-/etc/mono/registry}/ClassesRoot"

# key (backslashes between parts), default value
set_default() {
    local dir="$store/$(printf '%s' "$1" | tr 'A-Z\\' 'a-z/')"
    mkdir -p "$dir"
    printf '<values>\n<value name=""\ntype="string">%s</value>\n</values>\n' "$2" > "$dir/values.xml"
}

# ProgID and class id of each stand-in (JITDSign's class id is the one NorvoBex's JXCA names;
# the others are the stand-ins' own).
while read -r progid clsid; do
    set_default "$progid\\CLSID" "{$clsid}"
    set_default "CLSID\\{$clsid}\\InprocServer32" "$dll"
done <<'LIST'
OCXTOCHEN.OcxToChenCtrl.1 BA412404-FE44-411C-B859-6B9B1121F064
JITDSIGN.JITDSignCtrl.1 06CA9432-D9BD-4867-8475-770B131E1759
HNCACTRL.HncaCtrlCtrl.1 7EA53390-F7D6-42F2-94E4-35270B0FEB0D
DECRYPTAX.DeCryptAxCtrl.1 746BA717-3933-4176-823E-F5F1B2EE9809
HWPOSTIL.HWPostilCtrl.1 B3F1FA0A-EDB7-40F8-9AD1-1D513E969049
ISIGNATUREPORTAL.iSignaturePortalCtrl.1 AAECD583-B497-41D0-AF0D-98653B05D1BD
iSignatureManage.SignatureManageCtrl 2C4E4035-1A26-4487-83F6-302D7C9B669F
PDFREADER_OCX.PDFReader_OCXCtrl.1 994005E3-CCE0-405E-9D66-1A2E997F1714
iWebPDF.PDFReader 168BC308-AD8A-46ED-9AE7-968AA68CFE59
CWCATSA.CWCATSACtrl.1 EB8E676B-F6EA-408C-8C43-B42CE996CB31
HSICCertX.CertX.1 539B963F-4978-41B1-9927-B107E0C0DDE8
LIST
echo "registered the stand-ins' ProgIDs in $store"
