#!/usr/bin/env bash
# Builds DownloaderXML and runs it against the stand-in stubs/cbr.py, with the date fixed by faketime.
set -u
root=$(cd "$(dirname "$0")/.." && pwd)
out=$root/tests/out
port=18235
passed=0 failed=0

dotnet build "$root/src" -o "$out" -nologo -v q || exit 1
python3 "$root/stubs/cbr.py" $port 2>/dev/null &
tmp=$(mktemp -d)
trap "kill $!; rm -rf $tmp" EXIT
for n in $(seq 50); do (exec 3<>/dev/tcp/127.0.0.1/$port) 2>/dev/null && break; sleep 0.1; done

# Runs the program at noon on the date $1 with its proxy at port $2, in an empty folder.
run() {
  cd "$(mktemp -d -p "$tmp")"
  printed=$(LC_ALL=C.UTF-8 http_proxy=http://127.0.0.1:$2 faketime "$1 12:00:00" "$out/DownloaderXML" 2>/dev/null)
  status=$?
}

# The rates of code $1 on the weekdays $2 and $3 in stubs/rates.csv and their difference.
expected() {
  a=$(grep "^$1;$2;" "$root/stubs/rates.csv" | cut -d';' -f4)
  b=$(grep "^$1;$3;" "$root/stubs/rates.csv" | cut -d';' -f4)
  printf '%s\n%s\n%s' "$a" "$b" "$(python3 -c "print('%g' % round(${a/,/.} - ${b/,/.}, 2))")"
}

check() {
  if [ "$2" = "$3" ]; then passed=$((passed + 1)); else failed=$((failed + 1)); printf 'FAIL %s\n--- expected\n%s\n--- got\n%s\n' "$1" "$3" "$2"; fi
}

run 2026-12-13 $port
check "Sunday: R01235.xml" "$(cat R01235.xml)" "$(expected R01235 Fri Sat)"
check "Sunday: R01239.xml" "$(cat R01239.xml)" "$(expected R01239 Fri Sat)"
check "Sunday: printed lines" "$printed" "Курск записан в файл R01235.xml
Курск записан в файл R01239.xml"
run 2026-12-14 $port
check "Monday: R01235.xml" "$(cat R01235.xml)" "$(expected R01235 Fri Sat)"
run 2026-12-15 $port
check "Tuesday: R01235.xml" "$(cat R01235.xml)" "$(expected R01235 Sat Tue)"
run 2026-12-16 $port
check "Wednesday: R01235.xml" "$(cat R01235.xml)" "$(expected R01235 Tue Wed)"
run 2026-12-16 $((port + 1))
check "no server: exit status and files" "$([ $status -ne 0 ] && echo failed; ls)" "failed"

echo "$passed passed, $failed failed"
[ $failed -eq 0 ]
