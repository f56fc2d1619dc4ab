#!/bin/bash
# Grpc.Tools' protoc for linux-arm64 crashes (SIGSEGV) when it reads its arguments from a response
# file (@file), which is how the Protobuf build task calls it. This passes the lines of the response
# file as plain arguments to the protoc beside the gRPC plugin named in them.
args=()
for a in "$@"; do
  if [[ "$a" == @* ]]; then
    while IFS= read -r line || [[ -n "$line" ]]; do
      [[ -n "$line" ]] && args+=("$line")
    done < "${a:1}"
  else
    args+=("$a")
  fi
done
protoc="$PROTOC_REAL"
for a in "${args[@]}"; do
  if [[ -z "$protoc" && "$a" == --plugin=protoc-gen-grpc=* ]]; then
    protoc="$(dirname "${a#--plugin=protoc-gen-grpc=}")/protoc"
  fi
done
exec "$protoc" "${args[@]}"
