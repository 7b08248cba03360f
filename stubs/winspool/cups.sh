#!/bin/sh
# Stands in for the Windows printers of a Bridge host: a private CUPS instance whose queues
# write every job to a file, for the winspool.drv stand-in (libwinspool.drv.so) and for Mono's
# System.Drawing.Printing. Nothing under /etc or /var is used; everything lives in one folder.
#
#   cups.sh start [dir]   start (or find running) and print the CUPS_SERVER value (socket path)
#   cups.sh stop [dir]    stop the instance by its recorded pid
#
# dir defaults to $BRIDGE_CUPS_DIR, else /tmp/belterix-cups. Each queue's jobs land in
# <dir>/out/<queue>.prn (each job overwrites it). When run by root, cupsd runs the filter as lp,
# so dir must then be reachable by lp (under /tmp it is).
set -eu

# Queues: name|make and model|media set|state
QUEUES='
Zebra_ZD420|Zebra ZD420-203dpi ZPL|label|ready
SATO_CL4NX|SATO CL4NX 305dpi|sato|ready
Office_Laser|Generic PCL 6 Laser Printer|office|ready
Offline_Printer|Generic PCL 6 Laser Printer|office|offline
OneNote_for_Windows|Microsoft OneNote Virtual Printer|office|ready
'
# Media sets: "PPD name/text:width pt:height pt;..." (the first is the default), and input slots
MEDIA_label='w288h432/4.00 x 6.00 in:288:432;w288h216/4.00 x 3.00 in:288:216;w144h72/2.00 x 1.00 in:144:72'
MEDIA_sato='100x150mm/100 x 150 mm:283.46:425.2;100x50mm/100 x 50 mm:283.46:141.73;w288h432/4.00 x 6.00 in:288:432'
MEDIA_office='A4/A4:595.28:841.89;Letter/Letter:612:792;Legal/Legal:612:1008;A5/A5:419.53:595.28'
SLOTS_label='Roll/Roll'
SLOTS_sato='Roll/Roll'
SLOTS_office='Tray1/Tray 1;Manual/Manual Feed'

cmd=${1:-}
dir=${2:-${BRIDGE_CUPS_DIR:-/tmp/belterix-cups}}
case $dir in /*) ;; *) dir=$(pwd)/$dir ;; esac
pidfile=$dir/run/cupsd.pid
CUPS_SERVER=$dir/run/cups.sock
export CUPS_SERVER

running() { [ -f "$pidfile" ] && kill -0 "$(cat "$pidfile")" 2>/dev/null; }

ppd() { # queue make-and-model media-set
  sizes=$(eval echo "\$MEDIA_$3" | tr ';' '\n')
  slots=$(eval echo "\$SLOTS_$3" | tr ';' '\n')
  first=$(echo "$sizes" | head -n 1 | cut -d/ -f1)
  cat <<EOF
*PPD-Adobe: "4.3"
*FormatVersion: "4.3"
*FileVersion: "1.0"
*LanguageVersion: English
*LanguageEncoding: ISOLatin1
*PCFileName: "$(echo "$1" | cut -c1-8 | tr a-z A-Z).PPD"
*Manufacturer: "${2%% *}"
*Product: "($2)"
*ModelName: "$2"
*ShortNickName: "$2"
*NickName: "$2"
*PSVersion: "(3010.000) 0"
*LanguageLevel: "3"
*ColorDevice: False
*DefaultColorSpace: Gray
*FileSystem: False
*Throughput: "1"
*LandscapeOrientation: Plus90
*TTRasterizer: Type42
*cupsFilter: "application/vnd.cups-raw 0 $dir/filter/passthru"
EOF
  for ui in PageSize PageRegion; do
    printf '*OpenUI *%s: PickOne\n*OrderDependency: 10 AnySetup *%s\n*Default%s: %s\n' $ui $ui $ui "$first"
    echo "$sizes" | while IFS=: read -r n w h; do echo "*$ui $n: \"<</PageSize[$w $h]>>setpagedevice\""; done
    echo "*CloseUI: *$ui"
  done
  printf '*DefaultImageableArea: %s\n*DefaultPaperDimension: %s\n' "$first" "$first"
  echo "$sizes" | while IFS=: read -r n w h; do
    echo "*ImageableArea $n: \"0 0 $w $h\""; echo "*PaperDimension $n: \"$w $h\""
  done
  printf '*OpenUI *InputSlot: PickOne\n*OrderDependency: 20 AnySetup *InputSlot\n*DefaultInputSlot: %s\n' \
    "$(echo "$slots" | head -n 1 | cut -d/ -f1)"
  echo "$slots" | while read -r s; do echo "*InputSlot $s: \"\""; done
  echo '*CloseUI: *InputSlot'
}

case $cmd in
start)
  if running; then echo "$CUPS_SERVER"; exit 0; fi
  mkdir -p "$dir" && chmod 0755 "$dir"
  (cd "$dir" && rm -rf etc run spool cache state log out filter ppd)
  mkdir -p "$dir/etc" "$dir/run" "$dir/spool/tmp" "$dir/cache" "$dir/state" "$dir/log" "$dir/out" \
    "$dir/filter" "$dir/ppd"
  chmod 0755 "$dir/out" "$dir/filter"
  printf '#!/bin/sh\nif [ -n "$6" ]; then exec cat -- "$6"; else exec cat; fi\n' > "$dir/filter/passthru"
  chmod 0755 "$dir/filter/passthru"
  cat > "$dir/etc/cups-files.conf" <<EOF
ServerRoot $dir/etc
RequestRoot $dir/spool
TempDir $dir/spool/tmp
CacheDir $dir/cache
StateDir $dir/state
ErrorLog $dir/log/error_log
AccessLog $dir/log/access_log
PageLog $dir/log/page_log
FileDevice Yes
SystemGroup root
User lp
Group lp
EOF
  cat > "$dir/etc/cupsd.conf" <<EOF
LogLevel warn
Listen $CUPS_SERVER
Browsing No
WebInterface No
<Location />
  Allow all
</Location>
<Policy default>
  <Limit All>
    Order deny,allow
  </Limit>
</Policy>
EOF
  cupsd -f -c "$dir/etc/cupsd.conf" -s "$dir/etc/cups-files.conf" > "$dir/log/cupsd.out" 2>&1 < /dev/null &
  echo $! > "$pidfile"
  tries=0
  until lpstat -r > /dev/null 2>&1; do
    tries=$((tries + 1))
    if [ $tries -gt 400 ] || ! running; then
      echo "cups.sh: cupsd did not start, see $dir/log" >&2; exit 1
    fi
    sleep 0.025
  done
  echo "$QUEUES" | while IFS='|' read -r name model media state; do
    [ -n "$name" ] || continue
    ppd "$name" "$model" "$media" > "$dir/ppd/$name.ppd"
    install -m 0644 /dev/null "$dir/out/$name.prn"
    lpadmin -p "$name" -E -v "file://$dir/out/$name.prn" -P "$dir/ppd/$name.ppd" \
      -o printer-is-shared=false 2>> "$dir/log/lpadmin.err"
    if [ "$state" = offline ]; then cupsdisable -r "Printer is offline" "$name"; fi
  done
  lpadmin -d Office_Laser
  echo "$CUPS_SERVER"
  ;;
stop)
  if running; then
    pid=$(cat "$pidfile")
    kill -TERM "$pid"
    while kill -0 "$pid" 2>/dev/null; do sleep 0.05; done
  fi
  rm -f "$pidfile"
  ;;
*)
  echo "usage: $0 start|stop [dir]   (dir: \$BRIDGE_CUPS_DIR, else /tmp/belterix-cups)" >&2
  exit 2
  ;;
esac
